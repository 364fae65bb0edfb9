/*
 * AI states numbered from 1, so the default value 0 names none of them.
 */
using UnityEngine;
public enum AIState {

    Wait = 1,

    Attack = 2,

    Defense = 3,

    Move = 4,
}
