/*
 * Holds a pet's name and level; the nested serializable Stamina class groups three integer stats.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using static Editor_StageIndicator;

public class Pets
{
    public string name;
    public int level;

    [Serializable]
    public class Stamina
    {
        public int hunger;
        public int sleepiness;
        public int bored;
    }
}
