using UnityEngine;

public class LoopAnimation : MonoBehaviour
{
}
