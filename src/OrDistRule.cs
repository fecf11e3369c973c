using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Combines several distribution rules so that each application hands off to one of them, chosen
/// through Globals.getRandom; both overloads, for dictionary grids and list grids, work alike.
/// </summary>
public class OrDistRule : DistributionRule {

    protected DistributionRule[] _rules;

    public OrDistRule(List<DistributionRule> rules) {
        // The list is copied into an array here, so later changes to the passed list do not affect
        // this rule.
        _rules = rules.ToArray();
    }

    public override void applyDistributionRule(int width, int height, Dictionary<PieceType, int>[,] distDicts, UnityEngine.Vector2 itemPos) {
        //pick a random rule and call its function
        if(_rules.Length > 0) {
            DistributionRule rule = Globals.getRandom<DistributionRule>(_rules);
            rule.applyDistributionRule(width, height, distDicts, itemPos);
        }
    }

    public override void applyDistributionRule(int width, int height, List<PieceType>[,] distArray, UnityEngine.Vector2 itemPos) {
        //pick a random rule and call its function
        if(_rules.Length > 0) {
            DistributionRule rule = Globals.getRandom<DistributionRule>(_rules);
            rule.applyDistributionRule(width, height, distArray, itemPos);
        }
    }
}
