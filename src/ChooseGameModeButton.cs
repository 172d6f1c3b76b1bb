using UnityEngine.UI;

public class ChooseGameModeButton : Button
{
    public void SetInticColor()
    {
    }
}
