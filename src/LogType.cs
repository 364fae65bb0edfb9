/*
 * Log entry kinds numbered 0 to 4, with None last.
 */
using UnityEngine;
public enum LogType {

    PlayerAttack = 0,

    EnemyAttack = 1,

    Win =2,

    Fail = 3,

    None = 4
}
