// Base of the pages whose view carries their controller (Page*): a page of HelloPage. Its Awake calls Init and registers it
// with HelloPage.Load under the page's own name; the "(Clone)" an instantiated view gets is dropped so that name and its paths resolve.
public class HelloPageBase : HelloPageCtrl
{
    public override void Init()
    {
        name = name.Replace("(Clone)", "");
        base.Init();
    }
}
