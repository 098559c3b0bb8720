/*
 * Declares only an empty, serializable nested class; neither class has members.
 */
using System;

public class PetButton
{
    /// <summary>
    /// GameControllerのリストに並べるペットボタン
    /// </summary>
    [Serializable]
    public class petButtons
    {
    }
}
