using UnityEngine;

public class TutorialManager : MonoBehaviour
{
}
