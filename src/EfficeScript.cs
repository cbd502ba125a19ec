using UnityEngine;
using UnityEngine.UI;
public class EfficeScript : MonoBehaviour
{

    /// <summary>
    /// The string argument is ignored; the object is hidden at once and destroyed a second later.
    /// </summary>
    public void End(string xxx)
    {
        transform.gameObject.SetActive(false);
        Destroy(transform.gameObject, 1f);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
