/*
 * Plain value struct pairing each of nine car parts with a second int for its level, eighteen ints
 * in all; a default instance holds zero everywhere.
 */
using School;
using UnityEngine;

//---------------------
//used to store the past history of part sets
public struct PartSet
{
    public int chassis;
    public int engine;
    public int gearbox;
    public int tyres;
    public int brakes;
    public int sides;
    public int front;
    public int rear;
    public int roof;
    public int chassisLevel;
    public int engineLevel;
    public int gearboxLevel;
    public int tyresLevel;
    public int brakesLevel;
    public int sidesLevel;
    public int frontLevel;
    public int rearLevel;
    public int roofLevel;
}
