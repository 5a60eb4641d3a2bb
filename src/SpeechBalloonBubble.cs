/*
 * Holds one requested bubble's color and whether it has been served.
 */
using UnityEngine;


public class SpeechBalloonBubble : MonoBehaviour
{ 
    public Bubble.Color color;
    public bool isServed = false;
}
