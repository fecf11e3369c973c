/*
 * Loads a piece-spreading rule from an XML resource as a list of offset changes relative to an
 * item's source cell, then applies those changes to a per-cell grid of piece lists or piece
 * counts. parseDistributionRule walks a rule element recursively, building plain rules from named
 * files and wrapping nested rules in AndDistRule or OrDistRule. The parameterless constructor
 * leaves the change list and item fields unset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class DistributionRule{
    
    protected PieceType _itemType;
    protected string _itemName;
    /// <summary>
    /// One entry per non-source child of each dist element, in document order; offsets are in grid
    /// cells relative to the source.
    /// </summary>
    protected List<DistributionChange> _distChanges;
    
    public DistributionRule() {
        
    }
    public DistributionRule(string xmlFileName) {
        loadFromXml(xmlFileName);
    }
    
    public PieceType itemType{
        get { return _itemType; }
    }
    
    public string itemName{
        get { return _itemName; }
    }
    
    /// <summary>
    /// Two passes are needed because every change offset depends on the source position, which the
    /// first pass settles; if several source elements exist, the last one read wins. XML pixel
    /// coordinates become cells by integer division by 32.
    /// </summary>
    protected void loadFromXml(string xmlFileName) {
        TextAsset textAsset = Resources.Load(xmlFileName, typeof(TextAsset)) as TextAsset;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(textAsset.text);
        
        _distChanges = new List<DistributionChange>();
        Vector2 sourcePos = Vector2.zero;
        
        foreach(XmlElement distElem in doc.GetElementsByTagName("dist")){
            foreach(XmlElement sourceElem in distElem.GetElementsByTagName("source")){
                int x = int.Parse(sourceElem.GetAttribute("x")) / Level.TILE_SIZE;
                int y = int.Parse(sourceElem.GetAttribute("y")) / Level.TILE_SIZE;
                sourcePos = new Vector2(x, y);
                
                _itemName = sourceElem.GetAttribute("type");
                _itemType = Level.typeFromName(_itemName);
                
            }
        }
        
        foreach(XmlElement distElem in doc.GetElementsByTagName("dist")){
            foreach(XmlElement childElem in distElem.ChildNodes){
                string elemName = childElem.Name;
                
                if(elemName == "source") continue;
                
                PieceType itemType = Level.typeFromName(elemName);
                
                int x = int.Parse(childElem.GetAttribute("x")) / Level.TILE_SIZE;
                int y = int.Parse(childElem.GetAttribute("y")) / Level.TILE_SIZE;
                int quantity = int.Parse(childElem.GetAttribute("quantity"));
                
                int relX = x - (int)sourcePos.x;
                // Y is flipped so positive offsets point up: a source at (64, 96) pixels is cell
                // (2, 3), and a child at (96, 64) is cell (3, 2), giving offset (1, 1).
                int relY = (int)sourcePos.y - y;
                
                Vector2 relPoint = new Vector2(relX, relY);
                
                DistributionChange change = new DistributionChange(relPoint, itemType, quantity);
                _distChanges.Add(change);
            }
        }
    }
    
    // The two-dimensional array passed to this method is an array of PieceTypes associated
    // with each point of the level.  (1,1) might be associated with two red squares
    // and a blue square, (2,3) might be associated with a green star, etc.  The particular
    // distribution rule knows exactly how to redistribute these types, given a certain 
    // starting position based off of some item
    public virtual void applyDistributionRule(int width, int height, List<PieceType>[,] distArray, Vector2 itemPos){
        foreach(DistributionChange change in _distChanges){
            Vector2 relativePoint = itemPos + change.relativePoint;
            
            // Changes whose target cell falls outside the grid are skipped rather than clamped.
            if(relativePoint.x < 0 || relativePoint.x >= width || relativePoint.y < 0 || relativePoint.y >= height) continue;
            
            List<PieceType> pieceTypeList = distArray[(int)relativePoint.x, (int)relativePoint.y];
            
            // Positive quantities append that many copies; zero adds nothing.
            if(change.distQuantity >= 0){
                for(int i = 0; i < change.distQuantity; i++){
                    pieceTypeList.Add(change.itemType);
                }
            }else{
                int distQuantity = Mathf.Abs(change.distQuantity);
                
                // Counts how many pieces of the change's type the cell holds, so removal never
                // asks for more than exist.
                int matchingCount = 0;
                foreach(PieceType piece in pieceTypeList){
                    if(piece == change.itemType){
                        matchingCount++;
                    }
                }
                
                // Example: a change of -3 on a cell holding two of the type removes just two.
                if(matchingCount-distQuantity < 0){
                    distQuantity = matchingCount;
                }
                
                if(distQuantity > 0){
                    for(int i = 0; i < distQuantity; i++){
                        // Each call takes out the first matching entry, leaving other types and
                        // the order of the rest untouched.
                        pieceTypeList.Remove(change.itemType);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Count-based form of the same rule: the signed quantity is added to the cell's count for that
    /// type, or becomes the count if the type is absent, so counts are not limited at zero here.
    /// </summary>
    public virtual void applyDistributionRule(int width, int height, Dictionary<PieceType, int>[,] distDicts, Vector2 itemPos) {
        foreach(DistributionChange change in _distChanges){
            Vector2 relativePoint = itemPos + change.relativePoint;
            
            if(relativePoint.x < 0 || relativePoint.x >= width || relativePoint.y < 0 || relativePoint.y >= height) continue;
            
            Dictionary<PieceType, int> pieceTypeDict = distDicts[(int)relativePoint.x, (int)relativePoint.y];
            
            if(pieceTypeDict.ContainsKey(change.itemType)){
                pieceTypeDict[change.itemType] += change.distQuantity;
            }else{
                pieceTypeDict[change.itemType] = change.distQuantity;
            }
        }
    }
    
    /// <summary>
    /// Builds a rule tree from an element: distRule loads the file dists/&lt;name&gt;, and the
    /// combining elements recurse over their element children, dropping any child that yields null.
    /// Any other element name yields null.
    /// </summary>
    public static DistributionRule parseDistributionRule(XmlElement distElem) {
        if (distElem.Name == "distRule"){
            return new DistributionRule(string.Format("dists/{0}", distElem.GetAttribute("name")));
        }
        else if (distElem.Name == "andDistRule"){
            List<DistributionRule> subDistRules = new List<DistributionRule>();
            foreach (XmlNode innerNode in distElem.ChildNodes){
                // Skips text, comment and whitespace nodes between child elements.
                if(innerNode.NodeType != XmlNodeType.Element) continue;
                
                DistributionRule subDistRule = parseDistributionRule(innerNode as XmlElement);
                if (subDistRule != null){
                    subDistRules.Add(subDistRule);
                }
            }
            return new AndDistRule(subDistRules);
        }
        else if (distElem.Name == "orDistRule"){
            List<DistributionRule> subDistRules = new List<DistributionRule>();
            foreach (XmlNode innerNode in distElem.ChildNodes){
                if (innerNode.NodeType != XmlNodeType.Element) continue;
                
                DistributionRule subDistRule = parseDistributionRule(innerNode as XmlElement);
                if (subDistRule != null){
                    subDistRules.Add(subDistRule);
                }
            }
            return new OrDistRule(subDistRules);
        }
        return null;
    }
    
    /// <summary>
    /// One cell offset, piece type and signed quantity; negative quantities remove pieces.
    /// </summary>
    protected class DistributionChange{
        public Vector2 relativePoint;
        public PieceType itemType;
        public int distQuantity;
        
        public DistributionChange(Vector2 point, PieceType type, int quantity){
            relativePoint = point;
            itemType = type;
            distQuantity = quantity;
        }
    }
}
