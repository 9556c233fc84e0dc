/*
 * An empty component that adds no members of its own beyond its Singleton base.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
}
