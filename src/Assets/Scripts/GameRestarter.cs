/*
 * Declares a component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class GameRestarter : MonoBehaviour
{
    void Start() 
    {
    }
    
    void Update() 
    {
    }
}
