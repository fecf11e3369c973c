/*
 * Endless mode's level: a level file plus a rules element whose distRule, andDistRule and
 * orDistRule children are read by DistributionRule.parseDistributionRule. On its first load each
 * rule is laid out around a random cell of the level, the cells' pieces are placed as a Level
 * places them, and each rule's item is offered once in the menu bar.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class ProcLevel : Level {
	protected List<DistributionRule> _rules;

	public ProcLevel(string levelFileName) : base(levelFileName) {
	}

	public override void loadFromXml(string xmlFileName) {
		base.loadFromXml(xmlFileName);

		TextAsset xmlFile = Resources.Load(xmlFileName, typeof(TextAsset)) as TextAsset;
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(xmlFile.text);

		_rules = new List<DistributionRule>();
		foreach (XmlElement rules in xmlDoc.GetElementsByTagName("rules")) {
			foreach (XmlNode node in rules.ChildNodes) {
				if (node.NodeType != XmlNodeType.Element) continue;

				DistributionRule rule = DistributionRule.parseDistributionRule(node as XmlElement);
				if (rule != null) {
					_rules.Add(rule);
				}
			}
		}
	}

	public override void loadFromLevel(PlayState playState) {
		if (_firstLoad) {
			distribute();
		}
		base.loadFromLevel(playState);
	}

	//lays the rules out over the level's cells, keeping as many pieces in a cell as it has layers
	protected void distribute() {
		List<PieceType>[,] cells = new List<PieceType>[_width, _height];
		for (int i = 0; i < _width; i++) {
			for (int j = 0; j < _height; j++) {
				cells[i, j] = new List<PieceType>();
				foreach (PieceType type in new PieceType[]{_bottomLayer[i, j], _midLayer[i, j], _topLayer[i, j]}) {
					if (type != PieceType.EMPTY_TYPE) {
						cells[i, j].Add(type);
					}
				}
			}
		}

		foreach (DistributionRule rule in _rules) {
			Vector2 itemPos = new Vector2(Random.Range(0, _width), Random.Range(0, _height));
			rule.applyDistributionRule(_width, _height, cells, itemPos);

			if (rule.itemName != null) {
				MenuItemDesc item = new MenuItemDesc(rule.itemName, 0, 0);
				if (!_menuItems.Contains(item)) {
					_menuItems.Add(item);
				}
			}
		}

		for (int i = 0; i < _width; i++) {
			for (int j = 0; j < _height; j++) {
				List<PieceType> cell = cells[i, j];
				_bottomLayer[i, j] = cell.Count > 0 ? cell[0] : PieceType.EMPTY_TYPE;
				_midLayer[i, j] = cell.Count > 1 ? cell[1] : PieceType.EMPTY_TYPE;
				_topLayer[i, j] = cell.Count > 2 ? cell[2] : PieceType.EMPTY_TYPE;
			}
		}
	}
}
