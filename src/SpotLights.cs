/*
 * A trigger zone that reports whether an object with targetTag is inside. It pulls that object
 * toward its center and pushes any other rigidbody away.
 */
using UnityEngine;

public class SpotLights : MonoBehaviour
{
    public string targetTag;
    private bool isHolding;

    public bool IsHolding()
    {
        return isHolding;
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == targetTag)
        {
            isHolding = true;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == targetTag)
        {
            isHolding = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        var rb = other.gameObject.GetComponent<Rigidbody>();
        var vec = other.gameObject.transform.position - transform.position;
        vec.Normalize();

        if (other.gameObject.tag == targetTag)
        {
            // While the object stays inside, its velocity loses 10% per trigger-stay call and a
            // pull of 20 acts toward the center.
            rb.velocity *= 0.9f;
            rb.AddForce(vec * -20f, ForceMode.Acceleration);
        }
        else
        {
            // Other bodies get a push of 80 outward along the line from the center.
            rb.AddForce(vec * 80f, ForceMode.Acceleration);
        }
    }



}
