using UnityEngine;

public static class Utility
{
}
