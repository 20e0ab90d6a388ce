using UnityEngine;

/// <summary>
/// Both methods are empty, so attaching this changes nothing at runtime.
/// </summary>
public class CustomCondition : MonoBehaviour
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
