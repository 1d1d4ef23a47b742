/*
 * Names message states such as OK, YES, NO, RATED and CLOSED.
 */
using UnityEngine;

public enum MessageState
{
    OK,
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}
