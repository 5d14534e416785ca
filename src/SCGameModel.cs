/*
 * Holds one puzzle's cube models and an integer success-path list, both created empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class SCGameModel
{
    public List<SCCubeModel> Cubes;
    public List<int> SuccPath;
    public SCGameModel()
    {
        Cubes = new List<SCCubeModel>();
        SuccPath = new List<int>();
    }
}
