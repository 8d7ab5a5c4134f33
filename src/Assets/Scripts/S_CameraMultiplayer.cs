/*
 * Frames every entry in S_GameHandler.instance.allPlayers by easing toward their average position.
 * In orthographic mode it also widens the view by how far the followed target is from that center.
 */
using UnityEngine;

public class S_CameraMultiplayer : S_CameraController
{
    float targetCameraZoom = 0;
    Vector3 centerTargetPosition = Vector3.zero;
    protected override void ReadjustCameraPosition()
    {
        Vector3 centerOfPlayers = Vector3.zero;
        int totalPlayers = 0;

        totalPlayers = S_GameHandler.instance.allPlayers.Count;
        for (int i = 0; i < totalPlayers; i++)
        {
            centerOfPlayers += S_GameHandler.instance.allPlayers[i].transform.position;
        }
        // Needs at least one player in the list, because the sum is divided by the count.
        centerOfPlayers /= totalPlayers;

        centerTargetPosition = Vector3.Lerp(centerTargetPosition, centerOfPlayers, Time.deltaTime * 2);


        float velocity = target.GetComponent<Rigidbody>().velocity.magnitude;
        directionalOffset = Vector3.Slerp(directionalOffset, target.forward * Mathf.Clamp(velocity, 0, 5), Time.deltaTime);
        offsetDistance = Mathf.Lerp(offsetDistance, minZoom + velocity / 5, Time.deltaTime);
        float distanceBetweenPositions = (centerTargetPosition - target.position).magnitude;
        // The added 5 keeps a margin. A target 4 units from the center eases this toward 9, and
        // only the orthographic branch adds it to the clamped zoom.
        targetCameraZoom = Mathf.Lerp(targetCameraZoom, distanceBetweenPositions + 5, Time.deltaTime * 2);

        if (orthographic)
        {
            cam.orthographicSize = Mathf.Clamp(offsetDistance, minZoom, maxZoom) + targetCameraZoom;
            transform.position = centerTargetPosition + offset;
        }
        else
            transform.position = centerTargetPosition + offset * Mathf.Clamp(offsetDistance, minZoom, maxZoom);
    }
}
