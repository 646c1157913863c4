/*
 * Serializable scene data saved with user content, and a plain x, y, z holder that converts
 * implicitly to and from Vector3, so camera position and rotation can be assigned directly.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Scene
{
    public string ID;
    public string name;
    public string text;
    public string viewpoint;
    public List<string> objects;
    public SerializableVector cameraPosition;
    public SerializableVector cameraRotation;

    public Scene()
    {
        // Starts with an empty list, so objects can be added without a null check.
        objects = new List<string>();
    }
}

[System.Serializable]
public class SerializableVector
{
    public float x;
    public float y;
    public float z;

    public SerializableVector(Vector3 vector)
    {
        this.x = vector.x;
        this.y = vector.y;
        this.z = vector.z;
    }

    public static implicit operator Vector3(SerializableVector vector)
    {
        return new Vector3(vector.x, vector.y, vector.z);
    }

    public static implicit operator SerializableVector(Vector3 vector)
    {
        return new SerializableVector(vector);
    }
}
