using UnityEngine;

public class PlayerRope : MonoBehaviour
{
    public PlayerVars pVars;

    private void Awake()
    {
        pVars = GetComponent<PlayerVars>();
        // The rope starts slack. Joints are only enabled by JointDuringSwing or JointTaut.
        JointDisable(pVars.jointLead, pVars.jointFollow);
    }


    private float swingRadius = 4f;
    private float followRadius = 6f;

    private void FixedUpdate()
    {
    }

    public void JointDisable(DistanceJoint2D jointLead, DistanceJoint2D jointFollow)
    {
        jointLead.enabled = false;
        jointFollow.enabled = false;
    }

    /// <summary>
    /// Holds the follower at exactly 4 units, the same radius that CheckPosition searches.
    /// </summary>
    public void JointDuringSwing(DistanceJoint2D jointLead, DistanceJoint2D jointFollow)
    {
        jointLead.enabled = true;
        jointLead.distance = swingRadius;
        jointLead.maxDistanceOnly = false; //On teste pas vraiment sur le lead, mais on le met aussi pour éviter que ça aille trop loins.
        jointFollow.enabled = false;
    }
    /// <summary>
    /// Only the lead's joint is ever active here. It caps distance at 6 but allows slack.
    /// </summary>
    public void JointTaut(DistanceJoint2D jointLead, DistanceJoint2D jointFollow)
    {
        jointLead.enabled = true;
        jointLead.distance = followRadius;
        jointLead.maxDistanceOnly = true; // pour ne pas qu'on tombe de la corde
        jointFollow.enabled = false;
    }
}
