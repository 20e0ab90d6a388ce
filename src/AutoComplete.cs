using UnityEngine;

/// <summary>
/// After DelaySeconds of accumulated time, sets _IsAttached on a BrokenPiece that must be on the
/// same object.
/// </summary>
public class AutoComplete : MonoBehaviour
{

    public float DelaySeconds = 5;
    private float _Timer = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        _Timer += Time.deltaTime;

        if (_Timer > DelaySeconds)
        {
            _Timer = 0;
            gameObject.GetComponent<BrokenPiece>()._IsAttached = true;
        }
    }
}
