/*
 * Contract for a hazard that reports a type string and acts on a player object.
 */
using UnityEngine;

public interface IHazard
{
    string GetHazardType();

    void OnHazard(GameObject player);
}
