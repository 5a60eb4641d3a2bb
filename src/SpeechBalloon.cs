/*
 * Holds the two marker objects between which request bubbles are laid out.
 */
using UnityEngine;

public class SpeechBalloon : MonoBehaviour
{
    public GameObject firstSpeechBalloonBubbleTransform;
    public GameObject endSpeechBalloonBubbleTransform;
}
