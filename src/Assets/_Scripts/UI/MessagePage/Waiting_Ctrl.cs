using UnityEngine;

// The waiting spinner: turns its icon by the given speed each frame while it is shown.
public class Waiting_Ctrl : HelloComponentCtrl
{
    private float _Speed;

    public void SetSpeed(float speed)
    {
        _Speed = speed;
    }

    void Update()
    {
        transform.Rotate(Vector3.forward, _Speed);
    }
}
