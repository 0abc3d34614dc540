/*
 * Popup subclass that adds nothing, so it behaves exactly as Popup.
 */
using UnityEngine;

public class GameStatistic : Popup {


}
