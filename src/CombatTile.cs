/*
 * Holds a tile's grid index, its coordinates and an occupied flag, and places the tile in world
 * space from its grid position, with a separate layout for PK tiles.
 */
using UnityEngine;

public class CombatTile : MonoBehaviour {

    public int index { get; private set; }
    public int x { get; private set; }
    public int y { get; private set; }
    public bool occupy { get; private set; }

    public GameObject layer0 { get; private set; }

    public void Init(int pIndex, int px, int py, bool isPKTile) {
        index = pIndex;
        x = px;
        y = py;

        occupy = false;

        int scrx;
        int scry;
        if (!isPKTile) {
            // Integer math multiplies before dividing. Example: x=1, y=3 gives 512 + 140/4 = 547,
            // and scry falls by 12 for each step of x+y.
            scrx = 512 + (y - 1) * 70 / 4 - (x - 1) * 70 / 4;
            scry = 384 + ((int)Project2App.instance.mapManager.MapSizeY() * 2 - 1 - (x + y - 2)) * 12;
        }
        else {
            scrx = 8192 + (y - 1) * 70 / 4 - (x - 1) * 70 / 4;
            scry = (31 - (x + y - 2)) * 12;
        }

        // Depth rises with scry. For a PK tile at x=y=1, scry is 372 and z =
        // (372+12-10000)*0.00001-0.2, about -0.296.
        float scrz = ((scry + 12L - 10000L) * 0.00001f) - 0.2f;
        transform.position = new Vector3(scrx, scry, scrz);

        occupy = false;
    }

    public void SetOccupy(bool value) {
        occupy = value;
    }

    public void ShowDebugMarker() {
        gameObject.GetComponent<Renderer>().enabled = true;
    }

    public void HideDebugMarker() {
        gameObject.GetComponent<Renderer>().enabled = false;
    }
}
