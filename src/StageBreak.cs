/*
 * Its only behaviour is Close, which destroys the object the component sits on.
 */
using UnityEngine;

public class StageBreak : MonoBehaviour
{
    public StageBreak()
    {

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void Close()
    {
        Destroy(this.gameObject);
    }

}
