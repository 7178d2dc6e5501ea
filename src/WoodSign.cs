/*
 * A Unit with no behavior of its own.
 */
using UnityEngine;

public class WoodSign : Unit
{
}
