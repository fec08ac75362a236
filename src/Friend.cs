using UnityEngine;

public class Friend : MonoBehaviour
{
}
