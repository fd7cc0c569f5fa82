using UnityEngine;

/// <summary>
/// The dagger game's level object; the scripts only hold a reference to it.
/// </summary>
public class LevelManager : MonoBehaviour
{
}
