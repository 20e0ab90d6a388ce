/*
 * Editor-created asset for one customer: the prefab shown for them, the broken part prefabs to
 * spawn, and the lines and sounds used on arrival, leaving and fusing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomerProfile", menuName = "MitavikRules/New Customer Profile", order = 1)]
public class CustomerScriptableAsset : ScriptableObject
{
    public GameObject PlayerImage;

    public string CharacterName;

    [SerializeField]
    private List<GameObject> BrokenPieces;
    public List<GameObject> GetBrokenPieces { get => BrokenPieces; }

    public string InText;
    public string OutText;

    public AudioClip InSound;
    public AudioClip OutSound;
    public AudioClip ConnectSoundOverride;
}
