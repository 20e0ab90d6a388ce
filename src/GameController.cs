/*
 * Runs the customer loop as a per-frame state machine over Customers in order. For each customer
 * it spawns a character and that customer's pieces, slides the character in, and waits until every
 * piece is attached and shares one parent Rigidbody. It then plays the leaving line, launches the
 * fused object upward, slides the character out and destroys both. BrokenPiece reads _IsSpawning
 * and calls FuseObjects, and _BrokenObjects holds only the current customer's pieces. After the
 * last customer the GameEnd state loads GameFinish.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    public AudioClip DefaultInNoise;
    public AudioClip DefaultOutNoise;
    public AudioClip DefaultConnectNoise;

    public List<CustomerScriptableAsset> Customers;

    private GameObject CharacterSprite;
    private Rigidbody MainObjectRB;

    public Transform CharacterSpawn;
    public Transform CharacterDespawn;

    private CurrentEncounterState _EncounterState;

    private int CurrentEncounterIndex = 0;

    public float CustomerSpeed = 20;

    public bool _IsSpawning = false;

    private float _WaitTime = 3;
    private float _Timer = 0;
    private List<BrokenPiece> _BrokenObjects = new List<BrokenPiece>();

    public TMP_Text _SpeachBubble;

    public GameObject PauseMenu;

    private AudioSource _AudioSource;

    private void Awake()
    {
        _AudioSource = GetComponent<AudioSource>();

        // Defaults are written into the customer assets themselves, and only when both default
        // clips are set; a customer that already has a clip keeps it.
        if (DefaultInNoise != null && DefaultOutNoise != null)
        {
            foreach (CustomerScriptableAsset customer in Customers)
            {
                if (customer.InSound == null) customer.InSound = DefaultInNoise;
                if (customer.OutSound == null) customer.OutSound = DefaultOutNoise;
            }
        }
        
    }

    CustomerScriptableAsset CurrentCustomer()
    {
        if (Customers.Count > CurrentEncounterIndex)
        {
            return Customers[CurrentEncounterIndex];
        }

        return null;
    }

    // Update is called once per frame
    void Update()
    {
        switch (_EncounterState)
        {
            case CurrentEncounterState.Setup:

                // With no customer left, or an empty list, Setup returns each frame and nothing is
                // spawned.
                if (CurrentCustomer())
                {
                    if (CurrentCustomer().PlayerImage)
                    {
                        // The character starts 25 units along +x from the spawn point, and Intro
                        // slides it back onto that point.
                        CharacterSprite = Instantiate(CurrentCustomer().PlayerImage, CharacterSpawn.position + new Vector3(25,0,0), CharacterSpawn.rotation);
                    } else
                    {
                        GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        CharacterSprite = Instantiate(sphere, CharacterSpawn.position + new Vector3(25, 0, 0), CharacterSpawn.rotation);
                        Destroy(sphere);
                    }
                    

                    // _IsSpawning is raised before the pieces exist, so touching fresh pieces
                    // repel rather than fuse; SpawnObjects also moves the state to Intro.
                    _IsSpawning = true;
                    SpawnObjects(CurrentCustomer());

                    
                    _AudioSource.PlayOneShot(CurrentCustomer().InSound);
                    StartCoroutine(RevealText(CurrentCustomer().InText));
                } else
                {
                    return;
                }

                break;
            case CurrentEncounterState.Intro:
                CharacterSprite.transform.position = Vector3.MoveTowards(CharacterSprite.transform.position, CharacterSpawn.position, CustomerSpeed * Time.deltaTime);

                if (Vector3.Distance(CharacterSprite.transform.position, CharacterSpawn.position) < 0.05f)
                {
                    _EncounterState = CurrentEncounterState.Fixing;
                }

                break;
            case CurrentEncounterState.Fixing:
                // _Timer keeps counting through Fixing and resets every _WaitTime (3 s); the first
                // crossing ends the spawning period so touching pieces may fuse.
                _Timer += Time.deltaTime;

                if (_Timer > _WaitTime)
                {
                    _IsSpawning = false;
                    _Timer = 0;
                }

                if (ObjectsAllTogether())
                {
                    _EncounterState = CurrentEncounterState.Fixed;
                    // The shared parent body of the first piece is kept so Outro can launch it and
                    // Cleanup can destroy the whole fused object.
                    MainObjectRB = _BrokenObjects.Count > 0 ? GetParentRB(_BrokenObjects[0].gameObject) : null;
                }
                

                break;
            case CurrentEncounterState.Fixed:
                Debug.Log("Fixed");
                _Timer += Time.deltaTime;
                if (_Timer > _WaitTime)
                {
                    _EncounterState = CurrentEncounterState.Outro;
                    _Timer = 0;

                    _AudioSource.PlayOneShot(CurrentCustomer().OutSound);
                    StartCoroutine(RevealText(CurrentCustomer().OutText));
                }

                break;

            case CurrentEncounterState.Outro:
                // Runs on every Outro frame: collisions stay off and another upward impulse of 300
                // is added each frame while the character leaves.
                if (MainObjectRB)
                {
                    MainObjectRB.detectCollisions = false;
                    MainObjectRB.AddForce(Vector3.up * 300, ForceMode.Impulse);
                }


                CharacterSprite.transform.position = Vector3.MoveTowards(CharacterSprite.transform.position, CharacterDespawn.position, CustomerSpeed * 2 * Time.deltaTime);

                if (Vector3.Distance(CharacterSprite.transform.position, CharacterDespawn.position) < 0.05f)
                {
                    _EncounterState = CurrentEncounterState.Cleanup;
                }

                break;
            case CurrentEncounterState.Cleanup:

                if (MainObjectRB)
                {
                    // Fused pieces sit on or under this body's object, so destroying it removes
                    // them as well.
                    Destroy(MainObjectRB.gameObject);
                }
                


                _BrokenObjects.Clear();
                
                if (CharacterSprite)
                {
                    Destroy(CharacterSprite);
                }
                
                CurrentEncounterIndex++;
                
                if (!CurrentCustomer())
                {
                    Debug.Log("GAME OVER");
                    _EncounterState = CurrentEncounterState.GameEnd;
                } else
                {
                    _EncounterState = CurrentEncounterState.Setup;
                }

                break;


            case CurrentEncounterState.GameEnd:

                _Timer += Time.deltaTime;

                if (_Timer > 5)
                {
                    SceneManager.LoadScene("GameFinish");
                    _Timer = 0;
                }

                break;
        }
    }

    /// <summary>
    /// Returns the object's own Rigidbody, or the nearest one on a parent after FuseObjects has
    /// removed it, so fused pieces resolve to the same body.
    /// </summary>
    Rigidbody GetParentRB(GameObject obj)
    {
        if (obj.GetComponent<Rigidbody>())
        {
            return obj.GetComponent<Rigidbody>();
        } else
        {
            return obj.GetComponentInParent<Rigidbody>();
        }
    }

    /// <summary>
    /// Restores time and hides the pause menu.
    /// </summary>
    public void ResumePlay()
    {
        Time.timeScale = 1;
        PauseMenu.SetActive(false);
    }

    public void LoadMenu()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(0);
    }

    private void SpawnObjects(CustomerScriptableAsset customer)
    {
        foreach (GameObject PartPrefab in customer.GetBrokenPieces)
        {
            // Each part appears at the controller's position with a random rotation; overlapping
            // parts are then pushed apart by BrokenPiece while _IsSpawning is true.
            GameObject part = Instantiate(PartPrefab, transform.position, Random.rotation);

            // Every object in the part that holds a collider, children included, is tagged
            // Grabbable and moved to layer 9.
            Collider[] colliders = part.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                col.gameObject.tag = "Grabbable";
                col.gameObject.layer = 9;
            }

            // The part's root must carry a BrokenPiece; its connect sound is the customer's
            // override, or the controller default otherwise.
            BrokenPiece piece = part.GetComponent<BrokenPiece>();

            if (customer.ConnectSoundOverride != null)
            {
                piece.ConnectNoise = customer.ConnectSoundOverride;
            }
            else
            {
                piece.ConnectNoise = DefaultConnectNoise;
            }

            _BrokenObjects.Add(piece);
        }

        _EncounterState = CurrentEncounterState.Intro;
    }

    /// <summary>
    /// True only when every piece is attached and resolves to the same body as the first; an empty
    /// list returns true. Example: two pieces fused under A and a third still separate gives false.
    /// </summary>
    public bool ObjectsAllTogether()
    {
        bool allTogether = true;
        for (int i = 0; i < _BrokenObjects.Count; i++)
        {
            if (_BrokenObjects[i]._IsAttached == false || GetParentRB(_BrokenObjects[i].gameObject) != GetParentRB(_BrokenObjects[0].gameObject))
            {
                allTogether = false;
            }
        }
        return allTogether;
    }

    public void FuseObjects(Rigidbody object1, Rigidbody object2)
    {
        // Reparents object1 under object2 only when neither already contains the other, then
        // removes object1's Rigidbody so its colliders join object2's body as one compound.
        if (!object1.transform.IsChildOf(object2.transform) && !object2.transform.IsChildOf(object1.transform))
        {
            object1.transform.SetParent(object2.transform);

            Destroy(object1);
        }
        try
        {
            GetComponentInParent<Rigidbody>().transform.localScale = Vector3.one;
        } catch
        {

        }
    }

    IEnumerator RevealText(string text)
    {
        _SpeachBubble.SetText("");

        int numCharsRevealed = 0;
        // The inner loop consumes at least one character and keeps going past spaces, so a space
        // appears together with the next letter: "a b" shows "a", then "a b". Each step waits 0.07
        // s of scaled time, so the reveal freezes while paused.
        while (numCharsRevealed < text.Length)
        {
            while (numCharsRevealed < text.Length && text[numCharsRevealed++] == ' ') ;

            _SpeachBubble.SetText(text.Substring(0, numCharsRevealed));

            yield return new WaitForSeconds(0.07f);
        }
    }
}
