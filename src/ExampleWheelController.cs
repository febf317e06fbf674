/*
 * Spins a rigidbody about its local x axis with the up and down arrows and feeds the spin to a
 * shader property on an optional renderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // An angular velocity of -50 gives 0.5, clamped to 0.25; the raised limit of 100 lets the
        // clamp be reached from 25 upward.
        float amount = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));
        }
    }
}
