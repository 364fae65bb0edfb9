/*
 * Empty base class that every data-table lookup class here derives from.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

using BribeTo.DB;


public class BaseDal 
{
    public BaseDal()
    {

    }
}
