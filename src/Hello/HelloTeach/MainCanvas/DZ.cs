namespace Hello
{
    // The label of a pin of the model (its *_DZ part), numbered on screen as a Mark is; clicking it selects the part, as a tap on it does.
    public class DZ : Mark
    {
        public override void OnClick()
        {
            if (_GO == null) return;

            HelloEventSystem.Broadcast(new EventDZAndMark() { no = _Index });
            HelloModel.Ins.ClickObject(_GO);
        }
    }
}
