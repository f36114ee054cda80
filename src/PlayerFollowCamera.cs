/*
 * Eases the camera toward the Player plus VerticalOffset, moving each axis at most xSpeed or
 * ySpeed units per second. Start sets horizontal limits from the screen aspect and places the
 * camera at the left one; Update clamps the target x into them before stepping.
 */
using UnityEngine;

public class PlayerFollowCamera : MonoBehaviour 
{
    public Transform Player;

    public bool ShouldFollow;

    public float VerticalOffset;

    public float MinimumX;
    public float MaximumX;

    public float xSpeed = 0.5f;

    private float ySpeed = 0.1f;

    // Use this for initialization
	private void Start () 
    {
        // Aspects up to 1.5, such as 4:3, get limits of ±3.88, wider screens ±3.6, replacing any
        // Inspector values.
        if (Camera.main.aspect <= 1.5f)
        {
            MinimumX = -3.88f;
            MaximumX = 3.88f;
        }
        else
        {
            MinimumX = -3.6f;
            MaximumX = 3.6f;
        }

        transform.position = new Vector3(MinimumX, transform.position.y, transform.position.z);
	}
	
	// Update is called once per frame
	private void Update () 
    {
        float deltaTime = Time.deltaTime;

        if (ShouldFollow)
        {
            float newX = Player.transform.position.x;
            float newY = Player.transform.position.y + VerticalOffset;

            // Clamping the target keeps the camera in range even when the Player is outside it.
            if (newX > MaximumX)
            {
                newX = MaximumX;
            }

            if (newX < MinimumX)
            {
                newX = MinimumX;
            }

            float tempX = transform.position.x, tempY = transform.position.y;

            // X
            if (tempX < newX)
            {
                tempX += xSpeed * deltaTime;
                // At xSpeed 0.5 and 0.02 s frames the step is 0.01, so a 0.004 gap snaps exactly
                // onto newX instead of overshooting.
                if (tempX > newX)
                    tempX = newX;
            }
            else if (tempX > newX)
            {
                tempX -= xSpeed * deltaTime;
                if (tempX < newX)
                    tempX = newX;
            }

            // Y
            if (tempY < newY)
            {
                tempY += ySpeed * deltaTime;
                if (tempY > newY)
                    tempY = newY;
            }
            else if (tempY > newY)
            {
                tempY -= ySpeed * deltaTime;
                if (tempY < newY)
                    tempY = newY;
            }

            transform.position = new Vector3(tempX, tempY, transform.position.z);
        }
	}
}
