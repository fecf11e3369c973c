/*
 * Combines several distribution rules into one: each call passes the same grid and position to
 * every contained rule in list order, so later rules work on what earlier ones left.
 */
using System.Collections.Generic;

public class AndDistRule : DistributionRule {
	protected DistributionRule[] _rules;
	
	public AndDistRule(List<DistributionRule> rules) {
		// ToArray copies the list, so later changes to it don't alter this rule.
		_rules = rules.ToArray();
	}
	
	public override void applyDistributionRule(int width, int height, Dictionary<PieceType, int>[,] distDicts, UnityEngine.Vector2 itemPos) {
		foreach(DistributionRule rule in _rules) {
			rule.applyDistributionRule(width, height, distDicts, itemPos);		
		}
	}
	
	public override void applyDistributionRule(int width, int height, List<PieceType>[,] distArray, UnityEngine.Vector2 itemPos) {
		foreach(DistributionRule rule in _rules) {
			rule.applyDistributionRule(width, height, distArray, itemPos);		
		}
	}
}
