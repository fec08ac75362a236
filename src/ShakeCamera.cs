using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
}
