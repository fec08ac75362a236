// Stand-in for 2D Toolkit: a text mesh. Nothing is drawn; it keeps its text, colour and sorting order.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public int SortingOrder;
}
