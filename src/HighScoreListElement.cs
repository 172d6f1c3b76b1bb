using VeldeFen.GolfClubWasteland;

public class HighScoreListElement : ScrollListElement
{
    public void SetUp(int index, SceneListItem level)
    {
    }
}
