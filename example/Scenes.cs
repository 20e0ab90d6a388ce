using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the game's scenes in code, as Unity's scene files would hold them.
/// </summary>
public static class Scenes
{
    static bool _Registered;

    public static void Register()
    {
        if (_Registered)
        {
            return;
        }
        _Registered = true;
        SceneManager.AddToBuild("StartMenu", StartMenu);
        SceneManager.AddToBuild("Shop", Shop);
        SceneManager.AddToBuild("GameFinish", GameFinish);
    }

    public static void StartMenu()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("Menu").AddComponent<MenuManager>().GameSceneName = "Shop";
    }

    public static void Shop()
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);

        // Prefabs sit under an inactive holder, out of play.
        GameObject prefabs = Inactive("Prefabs", Vector3.zero);

        GameObject controllerObject = Inactive("GameController", Vector3.zero);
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
        controller.CharacterSpawn = new GameObject("CharacterSpawn").transform;
        controller.CharacterSpawn.position = new Vector3(0, 0, 6);
        controller.CharacterDespawn = new GameObject("CharacterDespawn").transform;
        controller.CharacterDespawn.position = new Vector3(-60, 0, 6);
        controller._SpeachBubble = new GameObject("SpeechBubble").AddComponent<TMP_Text>();
        controller.PauseMenu = Inactive("PauseMenu", Vector3.zero);
        controllerObject.SetActive(true);

        GameObject player = Inactive("Player", new Vector3(-6, 0, -4));
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        PlayerController playerController = player.AddComponent<PlayerController>();
        playerController._MainCamera = camera;
        playerController._GrabJoint = player.AddComponent<Joint>();
        playerController._PickUpSound = new AudioClip { name = "PickUp" };
        playerController._DropSound = new AudioClip { name = "Drop" };
        GameObject grabber = new GameObject("Grabber");
        grabber.transform.SetParent(player.transform);
        grabber.SetActive(false);
        grabber.transform.localPosition = new Vector3(1.5f, 0, 0);
        grabber.AddComponent<SphereCollider>().isTrigger = true;
        grabber.AddComponent<Grabber>();
        grabber.SetActive(true);
        player.SetActive(true);

        GameObject zone = new GameObject("BackToMenu");
        zone.transform.position = new Vector3(8, 0, -4);
        zone.AddComponent<SphereCollider>().isTrigger = true;
        zone.AddComponent<BackToMenu>();
    }

    public static void GameFinish()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
    }

    static GameObject Inactive(string name, Vector3 position)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        return gameObject;
    }

    static GameObject Piece(GameObject prefabs, string name)
    {
        GameObject piece = new GameObject(name);
        piece.transform.SetParent(prefabs.transform);
        piece.AddComponent<Rigidbody>();
        piece.AddComponent<SphereCollider>();
        piece.AddComponent<BrokenPiece>();
        return piece;
    }

    static CustomerScriptableAsset Customer(string inText, string outText, AudioClip inSound, params GameObject[] pieces)
    {
        CustomerScriptableAsset customer = new CustomerScriptableAsset { InText = inText, OutText = outText, InSound = inSound };
        // Unity's serializer sets the private list.
        typeof(CustomerScriptableAsset).GetField("BrokenPieces", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(customer, new List<GameObject>(pieces));
        return customer;
    }
}
