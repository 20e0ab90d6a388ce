/*
 * Lets spawned pieces fuse into one body while touching and mark themselves attached for the game
 * controller's completion check, or knocks other pieces away while the controller is still
 * spawning.
 */
using UnityEngine;

public class BrokenPiece : MonoBehaviour
{
    public Rigidbody rb;
    public bool _IsAttached = false;

    private GameController _GameController;

    public AudioClip ConnectNoise;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        _GameController = FindObjectOfType<GameController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Fuse()
    {

    }
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.GetComponent<BrokenPiece>())
        {
            if (!_GameController._IsSpawning)
            {
                _GameController.FuseObjects(rb, collision.rigidbody);
                _IsAttached = true;

                _GameController.GetComponent<AudioSource>().PlayOneShot(ConnectNoise);
            }
            else
            {
                // Pushes the other piece away from this one with force 500 within radius 15 and an
                // upward modifier of 60, so newly spawned pieces scatter instead of fusing.
                collision.rigidbody.AddExplosionForce(500, this.transform.position, 15, 60);
            }
        }
    }
}
