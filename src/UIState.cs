/*
 * Integer codes for UI states, from init through exit and alert.
 */
using UnityEngine;

public class UIState {

    public const int INIT = 0;
    public const int IDLE = 1;
    public const int REFRESH = 2;
    public const int EXIT = 3;
    public const int ALERT = 4;
}
