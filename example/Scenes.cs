/*
 * Builds each scene in code and registers it by name; registration order makes StartMenu build
 * index 0, Shop 1 and GameFinish 2. A build method runs when its scene loads, after the previous
 * scene's objects are gone. Shop sets every script's fields on an inactive object and activates it
 * only afterwards, so Awake and OnEnable already see them.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// Builds the game's scenes in code, as Unity's scene files would hold them.
public static class Scenes
{
    /// <summary>
    /// Keeps repeated Register calls from adding the scenes to the build list a second time.
    /// </summary>
    static bool _Registered;

    public static void Register()
    {
        if (!_Registered)
        {
            _Registered = true;
            SceneManager.AddToBuild("StartMenu", StartMenu);
            SceneManager.AddToBuild("Shop", Shop);
            SceneManager.AddToBuild("GameFinish", GameFinish);
        }
    }

    public static void StartMenu()
    {
        Place("Menu").AddComponent<MenuManager>().GameSceneName = "Shop";
    }

    public static void Shop()
    {
        Camera camera = Place("Main Camera", new Vector3(0, 20, 0)).AddComponent<Camera>();
        // Euler(90, 0, 0) turns the camera's view axis, local z, from (0,0,1) to (0,-1,0), so from
        // height 20 it looks straight down.
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        // Prefabs sit under an inactive holder, out of play.
        GameObject prefabs = Place("Prefabs", active: false);

        // Stays inactive until SetActive(true) below, once all of the GameController's fields are
        // set.
        GameObject controllerObject = Place("GameController", active: false);
        controllerObject.AddComponent<AudioSource>();
        GameController controller = controllerObject.AddComponent<GameController>();
        controller.DefaultInNoise = new AudioClip { name = "In" };
        controller.DefaultOutNoise = new AudioClip { name = "Out" };
        controller.DefaultConnectNoise = new AudioClip { name = "Connect" };
        controller.Customers = new List<CustomerScriptableAsset>
        {
            Customer("Hi there! My lamp broke.", "Thanks a lot!", null, Piece(prefabs, "Lamp base"), Piece(prefabs, "Lamp shade")),
            Customer("Can you mend my vase?", "Lovely, bye!", new AudioClip { name = "Doorbell" }, Piece(prefabs, "Vase top"), Piece(prefabs, "Vase foot"))
        };
        controller.CharacterSpawn = Place("CharacterSpawn", new Vector3(0, 0, 6)).transform;
        controller.CharacterDespawn = Place("CharacterDespawn", new Vector3(-60, 0, 6)).transform;
        // Program prints this text when it equals a customer's InText or OutText.
        controller._SpeachBubble = Place("SpeechBubble").AddComponent<TMP_Text>();
        controller.PauseMenu = Place("PauseMenu", active: false);
        controllerObject.SetActive(true);

        // Inactive for the same reason as the controller, until SetActive(true) below.
        GameObject player = Place("Player", new Vector3(-6, 0, -4), false);
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        PlayerController playerController = player.AddComponent<PlayerController>();
        playerController._MainCamera = camera;
        playerController._GrabJoint = player.AddComponent<Joint>();
        playerController._PickUpSound = new AudioClip { name = "PickUp" };
        playerController._DropSound = new AudioClip { name = "Drop" };
        // SetParent keeps the world position (-4.5,0,-4), so the grabber rides 1.5 units along x
        // from the player at (-6,0,-4).
        GameObject grabber = Place("Grabber", new Vector3(-4.5f, 0, -4));
        grabber.transform.SetParent(player.transform);
        grabber.AddComponent<SphereCollider>().isTrigger = true;
        grabber.AddComponent<Grabber>();
        player.SetActive(true);

        GameObject zone = Place("BackToMenu", new Vector3(8, 0, -4));
        zone.AddComponent<SphereCollider>().isTrigger = true;
        zone.AddComponent<BackToMenu>();
    }

    /// <summary>
    /// Builds nothing; loading it clears the shop, and Program's loop ends once it is active.
    /// </summary>
    public static void GameFinish()
    {
    }

    /// <summary>
    /// Activity is set before any component exists, so scripts added to an inactive object get no
    /// Awake or OnEnable until it is activated.
    /// </summary>
    static GameObject Place(string name, Vector3 position = default, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = position;
        gameObject.SetActive(active);
        return gameObject;
    }

    static GameObject Piece(GameObject prefabs, string name)
    {
        GameObject piece = new GameObject(name);
        // Inside the inactive holder, the piece is inactive in hierarchy and takes no part in
        // updates or physics, while Instantiate puts copies at the root, active.
        piece.transform.SetParent(prefabs.transform);
        piece.AddComponent<Rigidbody>();
        piece.AddComponent<SphereCollider>();
        piece.AddComponent<BrokenPiece>();
        return piece;
    }

    static CustomerScriptableAsset Customer(string inText, string outText, AudioClip inSound, params GameObject[] pieces)
    {
        // Without such a field, GetField returns null and SetValue throws a
        // NullReferenceException.
        CustomerScriptableAsset customer = new CustomerScriptableAsset { InText = inText, OutText = outText, InSound = inSound };
        // Unity's serializer sets the private list.
        typeof(CustomerScriptableAsset).GetField("BrokenPieces", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(customer, new List<GameObject>(pieces));
        return customer;
    }
}
