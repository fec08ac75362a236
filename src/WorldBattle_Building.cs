using UnityEngine;

public class WorldBattle_Building : MonoBehaviour
{
}
