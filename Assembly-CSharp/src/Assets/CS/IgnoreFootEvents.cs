/*
 * Empty FootL and FootR methods, so calls by those names do nothing.
 */
using UnityEngine;

public class IgnoreFootEvents : MonoBehaviour
{
    void FootL()
    {

    }

    void FootR()
    {

    }
}
