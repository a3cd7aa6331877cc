/*
 * Declares a callback type that receives an EDayTime value when invoked.
 */
using UnityEngine;

public delegate void TimeOfDayHandler(EDayTime eDayTime);
