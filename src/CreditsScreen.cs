/*
 * Scrolls the credits panel upward while the screen is shown. It first waits out the delay
 * returned by the base class's Show, then moves the panel crawlSpeed units per second until its y
 * position reaches maxY.
 */
using UnityEngine;

public class CreditsScreen : MenuScreen {
    public UIDraggablePanel Panel;

    public float minY;
    public float maxY;

    public float crawlSpeed;

    public float initialDelay;

    private bool isShown;

    public override float Show(GameSaveContainer gameSaveContainer) {
        isShown = true;

        // initialDelay is reused as a countdown, so any value set in the inspector is replaced on
        // every Show.
        initialDelay = base.Show(gameSaveContainer);

        return initialDelay;
    }

    public override float Hide() {
        isShown = false;
        return base.Hide();
    }

    void Update() {
        if (!isShown) {
            return;
        }

        // Update counts the delay down by frame time and does not scroll until it runs out.
        if (initialDelay > 0.0f) {
            initialDelay -= Time.deltaTime;
            return;
        }

        // The check runs before the move, so the final frame can carry the panel past maxY by up
        // to one frame's movement.
        if (Panel.transform.localPosition.y < maxY) {
            Panel.MoveRelative(new Vector3(0.0f, crawlSpeed * Time.deltaTime, 0.0f));
        }
    }
}
