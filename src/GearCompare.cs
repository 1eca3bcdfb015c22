/*
 * Orders Gear instances by comparing their Guid members through CompareTo.
 */
using System;
using System.Collections.Generic;

public class GearCompare : Comparer<Gear>{
    public GearCompare() {

    }
    
    public override int Compare(Gear g1, Gear g2) {
        return g1.Guid.CompareTo(g2.Guid);
    }
    
}
