/*
 * Tracks the "Solidier"-tagged collider this object overlaps and keeps that collider's child
 * "sprite". While overlapping, the collider is tinted red if the child is active and green if not.
 * Holding the left button passes the child to the manager's MonsterPlacement. Holding the right
 * button whitens the tint and hides the child. On exit the collider turns green if the child is
 * active, white if not, and the reference is cleared.
 */
using UnityEngine;

public class MonsterPlacement : MonoBehaviour {

    /// <summary>
    /// Null whenever no "Solidier" collider is overlapped, which is what the Update checks rely on.
    /// </summary>
    private GameObject sprite;
    public ToolGameManager toGameMgr;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        // GetMouseButton is true on every frame the button is held, so placement repeats each
        // frame.
        if (Input.GetMouseButton(0))
        {
            if (sprite != null)
            {
                toGameMgr.MonsterPlacement(sprite);
            }
        }

        if (Input.GetMouseButton(1))
        {
            if (sprite != null)
            {
                // GetComponentInParent searches from the child upward, so this reaches the
                // tk2dSprite tinted in OnTriggerStay unless the child has its own.
                sprite.transform.GetComponentInParent<tk2dSprite>().color = Color.white;
                sprite.SetActive(false);
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Solidier")
        {
            if (other.transform.Find("sprite").gameObject.activeSelf)
            {
                other.GetComponent<tk2dSprite>().color = Color.red;
            }
            else
            {
                other.GetComponent<tk2dSprite>().color = Color.green;
            }
            sprite = other.transform.Find("sprite").gameObject;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Solidier")
        {
            if (other.transform.Find("sprite").gameObject.activeSelf)
            {
                other.GetComponent<tk2dSprite>().color = Color.green;
            }
            else
            {
                other.GetComponent<tk2dSprite>().color = Color.white;
            }
            sprite = null;
        }
    }
}
