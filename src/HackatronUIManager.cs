/// <summary>
/// A CollectionManager that can also show its own menu object.
/// </summary>
public class HackatronUIManager : CollectionManager
{
    public void OpenMenu()
    {
        gameObject.SetActive(true);
    }
}
