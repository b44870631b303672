/*
 * Holds the layer number used for bumpers as a constant.
 */
using UnityEngine;

public class Layers
{

    public const int Bumpers = 8;
    
}
