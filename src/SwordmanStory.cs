/*
 * Opens the story scene and fills the title and poem from the text keys for the player's current
 * Step, then slides the mask in. ShowConfrim reveals the confirm box and Close destroys the scene.
 */
using UnityEngine;

public class SwordmanStory : MonoBehaviour
{
    public SwordmanStory()
    {

    }

    public static SwordmanStory CallStoryScene(GameObject parent)
    {
        GameObject obj = UILoader.load("Prefab/StoryMode", NGUITools.GetRoot(parent));
        SwordmanStory script = obj.GetComponent<SwordmanStory>();
        script.Load();
        return script;
    }

    public void Load()
    {
        // For example, Step 3 reads the keys "story.title.3" and "story.3".
        this.gameObject.transform.Find("Title").GetComponent<UILabel>().text = TextResource.Instance.Text("story.title." + Swordman.Instance.Step);
        this.gameObject.transform.Find("poem").GetComponent<UILabel>().text = TextResource.Instance.Text("story." + Swordman.Instance.Step);
        this.gameObject.transform.Find("Mask").GetComponent<TweenPosition>().PlayForward();
    }

    public void ShowConfrim()
    {
        this.gameObject.transform.Find("bg/Confrim").gameObject.SetActive(true);
    }

    public void Close()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {

    }

    void Update()
    {

    }

}
