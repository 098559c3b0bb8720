/*
 * Sets its own transform's z scale to 0 once at start.
 */
using UnityEngine;

public class PanelController : MonoBehaviour
{
    void Start()
    {
        transform.localScale = new Vector3(1f, 1f, 0f);
    }

    void Update()
    {
    }
}
