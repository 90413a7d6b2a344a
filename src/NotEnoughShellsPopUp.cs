/*
 * A popup that adds no behaviour to PopupBase.
 */
using FendaDex;
using UnityEngine;

public class NotEnoughShellsPopUp : PopupBase {

}
