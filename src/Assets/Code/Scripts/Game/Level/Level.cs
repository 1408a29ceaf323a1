/*
 * Plain data holder for a level section; it has no methods or behaviour.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level 
{
    public int theId;

    public GameObject theGo;

    public int sectionNumber;

    public int nextSection;

    public bool isActive;

    public float meshSizeX;

    /// <summary>
    /// Starts as an empty list, never null on a new instance.
    /// </summary>
    public List<int> notAllowedSection = new List<int>();
}
