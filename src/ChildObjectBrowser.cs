/*
 * Shows one child of this object at a time: NextChild hides every child, moves a stored index by
 * the given step with wraparound, then activates the child at that index.
 */
using UnityEngine;

public class ChildObjectBrowser : MonoBehaviour {
    private int childIndex;

    public void NextChild (int next) {
        DisableAll ();

        // Change the order of the children objects
        childIndex += next;

        // A negative index wraps to the last child, e.g. -1 from index 0; a positive overflow
        // wraps by modulo, e.g. 3 children, index 2 + 1 = 3 becomes 0.
        if (childIndex < 0) {
            childIndex = transform.childCount - 1;
        }
        else {
            childIndex %= transform.childCount;
        }

        // activate the child at the index
        EnableChild (childIndex);
    }

    private void EnableChild (int index) {
        transform.GetChild (index).gameObject.SetActive (true);
    }

    private void DisableAll () {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild (i).gameObject.SetActive (false);
        }
    }
}
