/*
 * Serializable pair of an object ID and its note text, saved with user content.
 */
using UnityEngine;

[System.Serializable]
public class Note
{
    public string objectID;
    public string text;
}
