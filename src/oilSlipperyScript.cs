using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so this adds no runtime behavior.
/// </summary>
public class oilSlipperyScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
