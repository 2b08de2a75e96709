/*
 * Orbits the camera around _target in each LateUpdate. Dragging with either mouse button changes
 * yaw and pitch, the movement axes ease the yaw toward the target's heading, and the scroll wheel
 * zooms. The camera sits _distance back along its view direction from a point _targetHeight above
 * the target, and is pulled in when a linecast from that point hits geometry. Input over the UI,
 * as reported by CFunc.IsUITouch, leaves the camera untouched.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {
    public Transform        _target;
    /// <summary>
    /// _x is yaw and _y is pitch, both in degrees, seeded from the starting rotation.
    /// </summary>
    float                   _x;
    float                   _y;
    float                   _targetHeight       = 1.0f;
    float                   _distance           = 14.5f;
    float                   _maxDistance        = 50.0f;
    float                   _minDistance        = 0.5f;
    float                   _xSpeed             = 250.0f;
    float                   _ySpeed             = 120.0f;
    float                   _yMinLimit          = -40f;
    public float            _yMaxLimit          =  180f;
    float                   _zoomRate           =  50.0f;
    float                   _rotationDampening  =  3.0f;
    /// <summary>
    /// -1 sets every bit, so the linecast tests all layers.
    /// </summary>
    LayerMask               _collisionMask      =  -1;

    void Start(){
        Vector3 angles = transform.eulerAngles;
        _x = angles.y;
        _y = angles.x;
    }
    
    void LateUpdate() {
        if ( !_target ) return;

        if ( CFunc.IsUITouch(Input.mousePosition) ) return;

        if ( Input.GetMouseButton(0) || Input.GetMouseButton(1) )
        {
            // At full axis deflection, yaw moves 250 × 0.02 = 5 degrees per frame.
            _x += Input.GetAxis("Mouse X") * _xSpeed * 0.02f;
            _y -= Input.GetAxis("Mouse Y") * _ySpeed * 0.02f;
        }
        else if ( Input.GetAxis("Vertical") != 0 || Input.GetAxis("Horizontal") != 0 )
        {
            float wantedRotationAngle   = _target.eulerAngles.y;
            float currentRotationAngle  = transform.eulerAngles.y;

            Debug.Log("1111" + wantedRotationAngle);

            // Eases the yaw toward the target's heading; with dampening 3 and a 0.02 s frame, each
            // frame closes 6% of the gap.
            _x = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, _rotationDampening * Time.deltaTime);
        }
        
        // Zoom scales with the current distance: at 14.5, a scroll of 0.1 and deltaTime 0.02
        // shrink it by 0.1 × 0.02 × 50 × 14.5 = 1.45, to 13.05.
        _distance -= Input.GetAxis("Mouse ScrollWheel") * Time.deltaTime * _zoomRate * Mathf.Abs(_distance);
        _distance = Mathf.Clamp(_distance, _minDistance, _maxDistance);
        _y = ClampAngle(_y, _yMinLimit, _yMaxLimit);
        
        Quaternion rotation = Quaternion.Euler(_y, _x, 0);
        transform.rotation = rotation;
        
        // Subtracting (0, -h, 0) raises the point by _targetHeight.
        Vector3 position = _target.position - (rotation * Vector3.forward * _distance + new Vector3(0.0f, -_targetHeight, 0.0f));
        transform.position = position;

        RaycastHit collisionHit;
        Vector3 trueTargetPosition = (_target.transform.position - new Vector3(0, -_targetHeight, 0));
        
        if ( Physics.Linecast(trueTargetPosition, transform.position, out collisionHit, _collisionMask) )
        {
            // Stops 0.28 short of the hit point so the camera sits in front of the obstacle.
            float distance = Vector3.Distance(trueTargetPosition, collisionHit.point) - 0.28f;
            position = _target.position - (rotation * Vector3.forward * distance + new Vector3(0.0f, -_targetHeight, 0.0f));
            transform.position = position;
        }
    }

    /// <summary>
    /// Wraps by 360 at most once, then clamps; for example, -400 becomes -40, which already lies
    /// between -40 and 180.
    /// </summary>
    static float ClampAngle(float angle, float min, float max) {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp (angle, min, max);
    }
}
