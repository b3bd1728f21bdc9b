/*
 * A component with no members of its own; it marks an object where an area is entered.
 */
using UnityEngine;

public class AreaEntryPoint : MonoBehaviour
{
}
