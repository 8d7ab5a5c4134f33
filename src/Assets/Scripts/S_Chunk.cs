/*
 * Holds a type integer and a rotation integer, both set by the constructor and both changeable
 * through their properties without range checks.
 */
using UnityEngine;

public class S_Chunk
{
    int type;
    int rotation;

    public S_Chunk(int type, int rotation)
    {
        this.type = type;
        this.rotation = rotation;
    }

    public int Type
    {
        get
        {
            return type;
        }

        set
        {
            type = value;
        }
    }

    public int Rotation
    {
        get
        {
            return rotation;
        }

        set
        {
            rotation = value;
        }
    }
}
