/*
 * Captures the settings of a CharacterJoint into plain fields and writes them back onto a joint
 * later. The constructor reads the joint and packs each SoftJointLimit into a Vector3 (x limit, y
 * bounciness, z contactDistance) and each SoftJointLimitSpring into a Vector2 (x spring, y
 * damper). SetJointData unpacks the same layout, so the two methods must keep the same component
 * order. The connected body is held as a Transform and is turned back into a Rigidbody only when
 * the data is applied.
 */
using UnityEngine;

public class CharacterJointData
{
    /// <summary>
    /// Holds the Transform rather than the Rigidbody. SetJointData looks the Rigidbody up again
    /// with GetComponent, so it comes back null there if that object has no Rigidbody.
    /// </summary>
    public Transform connectedBody;
    public Vector3 anchor;
    public Vector3 axis;
    public bool autoConfigureAhchor;
    public Vector3 connectedAnchor;
    public Vector3 swingAxis;
    /// <summary>
    /// x holds spring and y holds damper, and swingLimitSpring uses the same layout.
    /// </summary>
    Vector2 twistLimitSpring;
    /// <summary>
    /// x holds limit, y bounciness and z contactDistance, and the high twist and both swing limits
    /// use the same layout.
    /// </summary>
    Vector3 lowTwistLimit;
    Vector3 highTwistLimit;
    Vector2 swingLimitSpring;
    Vector3 swing1Limit;
    Vector3 swing2Limit;
    bool enableProjection;
    /// <summary>
    /// These initial values are overwritten, because the only constructor copies every field from
    /// the joint.
    /// </summary>
    float projectionDistance = 0.1f;
    float projectionAngle = 180;
    float breakForce = Mathf.Infinity;
    float breakTorque = Mathf.Infinity;
    bool enableCollision;
    bool enablePreprocessing;
    float massScale;
    float connectedMassScale;

    public CharacterJointData(CharacterJoint joint)
    {
        // Reads connectedBody.transform, so the joint passed in must have a connected body.
        connectedBody = joint.connectedBody.transform;
        anchor = joint.anchor;
        axis = joint.axis;
        autoConfigureAhchor = joint.autoConfigureConnectedAnchor;
        connectedAnchor = joint.connectedAnchor;
        swingAxis = joint.swingAxis;

        twistLimitSpring.x = joint.twistLimitSpring.spring;
        twistLimitSpring.y = joint.twistLimitSpring.damper;

        lowTwistLimit.x = joint.lowTwistLimit.limit;
        lowTwistLimit.y = joint.lowTwistLimit.bounciness;
        lowTwistLimit.z = joint.lowTwistLimit.contactDistance;

        highTwistLimit.x = joint.highTwistLimit.limit;
        highTwistLimit.y = joint.highTwistLimit.bounciness;
        highTwistLimit.z = joint.highTwistLimit.contactDistance;

        swingLimitSpring.x = joint.swingLimitSpring.spring;
        swingLimitSpring.y = joint.swingLimitSpring.damper;

        swing1Limit.x = joint.swing1Limit.limit;
        swing1Limit.y = joint.swing1Limit.bounciness;
        swing1Limit.z = joint.swing1Limit.contactDistance;

        swing2Limit.x = joint.swing2Limit.limit;
        swing2Limit.y = joint.swing2Limit.bounciness;
        swing2Limit.z = joint.swing2Limit.contactDistance;

        enableProjection = joint.enableProjection;
        projectionDistance = joint.projectionDistance;
        projectionAngle = joint.projectionAngle;

        breakForce = joint.breakForce;
        breakTorque = joint.breakTorque;
        enableCollision = joint.enableCollision;
        enablePreprocessing = joint.enablePreprocessing;
        massScale = joint.massScale;
        connectedMassScale = joint.connectedMassScale;
    }

    public void SetJointData(CharacterJoint joint)
    {
        // connectedBody must still refer to a live Transform when the data is applied.
        joint.connectedBody = connectedBody.GetComponent<Rigidbody>();
        joint.anchor = anchor;
        joint.axis = axis;
        joint.autoConfigureConnectedAnchor = autoConfigureAhchor;
        joint.connectedAnchor = connectedAnchor;
        joint.swingAxis = swingAxis;

        // The joint's limit properties are structs returned by value, so each limit is built whole
        // and then assigned back. Setting a field directly on joint.twistLimitSpring would not
        // compile.
        SoftJointLimitSpring jointLimitSpring = new SoftJointLimitSpring();
        jointLimitSpring.spring = twistLimitSpring.x;
        jointLimitSpring.damper = twistLimitSpring.y;
        joint.twistLimitSpring = jointLimitSpring;

        SoftJointLimit jointLimit = new SoftJointLimit();
        jointLimit.limit = lowTwistLimit.x;
        jointLimit.bounciness = lowTwistLimit.y;
        jointLimit.contactDistance = lowTwistLimit.z;
        joint.lowTwistLimit = jointLimit;

        SoftJointLimit jointLimit2 = new SoftJointLimit();
        jointLimit2.limit = highTwistLimit.x;
        jointLimit2.bounciness = highTwistLimit.y;
        jointLimit2.contactDistance = highTwistLimit.z;
        joint.highTwistLimit = jointLimit2;

        SoftJointLimitSpring jointLimitSpring2 = new SoftJointLimitSpring();
        jointLimitSpring2.spring = swingLimitSpring.x;
        jointLimitSpring2.damper = swingLimitSpring.y;
        joint.swingLimitSpring = jointLimitSpring2;

        SoftJointLimit jointLimit3 = new SoftJointLimit();
        jointLimit3.limit = swing1Limit.x;
        jointLimit3.bounciness = swing1Limit.y;
        jointLimit3.contactDistance = swing1Limit.z;
        joint.swing1Limit = jointLimit3;

        SoftJointLimit jointLimit4 = new SoftJointLimit();
        jointLimit4.limit = swing2Limit.x;
        jointLimit4.bounciness = swing2Limit.y;
        jointLimit4.contactDistance = swing2Limit.z;
        joint.swing2Limit = jointLimit4;

        joint.enableProjection = enableProjection;
        joint.projectionDistance = projectionDistance;
        joint.projectionAngle = projectionAngle;

        joint.breakForce = breakForce;
        joint.breakTorque = breakTorque;
        joint.enableCollision = enableCollision;
        joint.enablePreprocessing = enablePreprocessing;
        joint.massScale = massScale;
        joint.connectedMassScale = connectedMassScale;
    }
}
