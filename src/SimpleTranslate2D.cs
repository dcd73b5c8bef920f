/*
 * Moves the object every frame by speedX and speedY units per second along its own X and Y axes,
 * leaving Z unchanged.
 */
using UnityEngine;

public class SimpleTranslate2D : MonoBehaviour
{
    [Header("Movement Settings")]
    [Tooltip("Movement speed on the X axis (horizontal)")]
    public float speedX;
    
    [Tooltip("Movement speed on the Y axis (vertical)")]
    public float speedY;

    void Update()
    {
        transform.Translate(
            speedX * Time.deltaTime, 
            speedY * Time.deltaTime, 
            0f
        );
    }
}
