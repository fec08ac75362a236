using UnityEngine;

public class Client : MonoBehaviour
{
}
