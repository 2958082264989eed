// Replacement for FirstPersonLook and FirstPersonMovement, the scripts of a third-party first-person controller
// asset that the game uses on its Player. Small working versions: look turns the player with the mouse,
// movement walks with W/A/S/D relative to where the player faces. While disabled they do nothing.
using UnityEngine;

public class FirstPersonLook : MonoBehaviour
{
    public float sensitivity = 2f;

    void Update()
    {
        float turn = Input.GetAxis("Mouse X") * sensitivity;
        if (turn != 0f)
        {
            transform.rotation = Quaternion.Euler(0f, turn, 0f) * transform.rotation;
        }
    }
}

public class FirstPersonMovement : MonoBehaviour
{
    public float speed = 5f;

    void Update()
    {
        Vector3 forward = transform.forward;
        Vector3 right = transform.rotation * Vector3.right;
        Vector3 move = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) move += forward;
        if (Input.GetKey(KeyCode.S)) move -= forward;
        if (Input.GetKey(KeyCode.D)) move += right;
        if (Input.GetKey(KeyCode.A)) move -= right;
        transform.position += move.normalized * speed * Time.deltaTime;
    }
}
