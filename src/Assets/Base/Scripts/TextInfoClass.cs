// A text box of a courseware slide (as PictureInfoClass and ViedoInfoClass; positions and sizes as fractions of the slide).
public class TextInfoClass
{
    public string _Content;
    public int _FontSize;
    public string _FontColor;
    public int _FontStyle;
    public int _Alignment;
    /// <summary>
    /// Width 0.25 on a slide 1920 pixels wide is 480 pixels.
    /// </summary>
    public float _PosXpro;
    public float _PosYpro;
    public float _Widthpro;
    public float _Heightpro;
}
