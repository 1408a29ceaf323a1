using UnityEngine;

// marks a menu panel that fades in and out (MainMenuUI.fadePopupInfo)
public class FadePanels : MonoBehaviour
{
}
