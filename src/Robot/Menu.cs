using Coffee.UIEffects;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Robot
{
    public class Menu : Singleton<Menu>
    {
        
    }
}
