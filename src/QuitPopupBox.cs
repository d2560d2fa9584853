/*
 * Declares an empty popup type that adds nothing to PopupBox.
 */
using UnityEngine;
using Dravevia;

public class QuitPopupBox : PopupBox 
{
}
