public class ExitPanel : FadePanel
{
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
