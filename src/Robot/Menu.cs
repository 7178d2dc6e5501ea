/*
 * Declares Menu as a Singleton<Menu> subclass with no members of its own.
 */
using TMPro;
using UnityEngine;

namespace Robot
{
    public class Menu : Singleton<Menu>
    {
        
    }
}
