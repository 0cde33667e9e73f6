using System.Collections.Generic;

// A chapter of the book in use in ChapterPage, shown as a chapter row (ChapterClone_Ctrl):
// its knowledge points are the row's topics, each opening its model.
public class ChapterItem : ChapterClone_Ctrl
{
    void Awake()
    {
        // the row's view is a ChapterClone
        name = "ChapterClone";
        Init();
    }

    /// <summary>
    /// Hides the base method with new, so this runs only through a ChapterItem reference. The
    /// knowledge points are copied into a new list rather than shared.
    /// </summary>
    public new void SetInfo(Chapter chapter)
    {
        chapter.topics = new List<Topic>(chapter._Knowledges);
        base.SetInfo(chapter);
    }

    // Nothing left to do: SetInfo has already folded the row's topics away (ChapterClone_Ctrl.Reset).
    public void HideChild()
    {
    }
}
