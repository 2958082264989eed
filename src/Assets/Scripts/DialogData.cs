/*
 * Asset type holding an ordered array of dialog lines, each with speaker name, text, optional
 * voice clip and a player-speaking flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewDialog", menuName = "Dialogs/Dialog Data")]
public class DialogData : ScriptableObject
{
    [System.Serializable]
    public class DialogLine
    {
        public string speakerName;
        [TextArea(3, 5)]
        public string text;
        public AudioClip audioClip; // Голос реплики
        public bool isPlayerSpeaking = false;
    }

    public DialogLine[] dialogLines;
}
