/*
 * Runs one turn for a grid piece derived from Damsel. performTurn first settles the pieces on its
 * own tile, killing some and dying on others. Then, while moving, it counts moving orthogonal
 * Damsel neighbours and stops if there are two or more. If a neighbour calls for a fresh choice,
 * it forces pending turns within two tiles and moves toward the enterable neighbouring tile with
 * the highest pointScore, excluding the tile recorded on the previous turn. The sounds are shared
 * static AudioSources found once by name, and _lastPos carries state from one turn to the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class Villain : Damsel
{
    /// <summary>
    /// Shared by all instances; it is found once in init and reused afterwards.
    /// </summary>
    protected static AudioSource laughSound = null;
    protected static AudioSource cursesSound;

    /// <summary>
    /// Grid position saved at the end of the previous performTurn call; the move search skips this
    /// tile, so it can never be chosen as the next point.
    /// </summary>
    protected Vector2 _lastPos;

    public Villain()
    {

    }

	public override void init()
    {
        _damselSprites = new string[] { "villain" };

        base.init();

        _gridPos = PlayState.instance.toGridCoordinates(x, y);
        // Starting _lastPos at the current tile means the first search excludes only the villain's
        // own tile, which the loop already skips.
        _lastPos = _gridPos;
        // Adds the villain flag to whatever type bits base.init set, instead of replacing them.
        _type |= VILLAIN_TYPE;

        if (laughSound == null) {
            laughSound = GameObject.Find("laughsound").GetComponent<AudioSource>();
        }

        if (cursesSound == null) {
            cursesSound = GameObject.Find("cursessound").GetComponent<AudioSource>();
        }
        // The inherited screamSound is pointed at the curses clip, so stopping the villain below
        // plays curses.
        screamSound = cursesSound;
    }

    public override void performTurn(List<GridPiece>[][] claimedGrid)
    {
        // Checks every piece on the villain's own tile. Money is killed, with a red "$x" label and
        // a laugh that is not restarted if already playing. A danger kills the villain itself.
        List<GridPiece> pieces = PlayState.instance.currentGridInhabitants(_gridPos);
        foreach (var piece in pieces)
        {
            if (piece.hasType(MONEY_TYPE))
            {
                piece.die();

                PlayState.instance.addText("$x", _gridPos, 0.5f, Color.red);
                if (!laughSound.isPlaying)
                {
                    laughSound.Play();
                }
            }

            if (piece.hasType(TYPES.DANGER))
            {
                die();
            }
        }

        // Set only when a neighbour may change the outcome; a move is recomputed only when this is
        // true and the villain is still moving.
        bool shouldReList = false;

        // Check to see if the villain can't even move
        if (_moving)
        {
            // Counts moving Damsels in the four orthogonal neighbours only; diagonal ones are
            // scanned but fail the r/c test below. Example at (3,3): moving Damsels at (2,3) and
            // (3,4) give 2 and stop the villain, while ones at (2,2) and (4,4) give 0.
            int adjascentDamselCount = 0;
            for (int r = (int)_gridPos.x - 1; r <= _gridPos.x + 1; r++)
            {
                for (int c = (int)_gridPos.y - 1; c <= _gridPos.y + 1; c++)
                {
                    if (r == _gridPos.x && c == _gridPos.y)
                    {
                        continue;
                    }

                    Vector2 tmpPoint = new Vector2(r, c);
                    List<GridPiece> gridPieces = PlayState.instance.currentGridInhabitants(tmpPoint);
                    
                    foreach (GridPiece piece in gridPieces) 
                    {
                        // Handle unperformed pieces (stuff that may run into the Villain)
                        if (!piece.turnPerformed) 
                        {
                            // Forces neighbours that have not acted yet to take their turn now, so
                            // their nextPoint and moving state are current before they are read.
                            PlayState.instance.performPieceTurn(piece, claimedGrid);
                        }
                        // A piece is moving towards us, let's re-evaluate our choice
                        if (piece.hasType(TYPES.DANGER) && piece.nextPoint == _gridPos)
                        {
                            shouldReList = true;
                        }
                        if (piece.hasType(VILLAIN_TYPE))
                        {
                            shouldReList = true;
                        }
                        if (piece.hasType(TYPES.PASSENGER))
                        {
                            var damselPiece = piece as Damsel;

                            if (damselPiece.moving)
                            {

                                if (r == _gridPos.x || c == _gridPos.y)
                                {
                                    adjascentDamselCount++;
                                }
                            }
                        }
                    }
                }
            }

            // Setting _moving to false also skips the move search below for this turn.
            if (adjascentDamselCount >= 2)
            {
                _moving = false;
                if (!screamSound.isPlaying)
                {
                      screamSound.Play();
                }
            }


        }

        // Villain Turn Rules
        if (shouldReList && _moving)
        {
            // Recalc Villain Turn
            for (int r = (int)_gridPos.x - 2; r <= _gridPos.x + 2; r++)
            {
                // Runs pending turns for every piece in the 5x5 block around the villain, so
                // claimedGrid holds their claims before canEnterPoint and pointScore read it.
                for (int c = (int)_gridPos.y - 2; c <= _gridPos.y + 2; c++)
                {

                    Vector2 tmpPoint = new Vector2(r, c);
                    foreach (GridPiece piece in PlayState.instance.currentGridInhabitants(tmpPoint))
                    {
                        if (!piece.turnPerformed)
                        {
                            PlayState.instance.performPieceTurn(piece, claimedGrid);
                        }
                    }
                }
            }

            // Defaults to staying put: if every neighbour is the last tile or unenterable,
            // _nextPoint becomes the current tile. Ties keep the first tile found, scanning r then
            // c from low to high, because only a strictly higher score replaces it.
            Vector2 nextPoint = _gridPos;
            int pointWeight = int.MinValue;
            for (int r = (int)_gridPos.x - 1; r <= _gridPos.x + 1; r++)
            {
                for (int c = (int)_gridPos.y - 1; c <= _gridPos.y + 1; c++)
                {
                    if (r == _gridPos.x && c == _gridPos.y)
                    {
                        continue;
                    }

                    Vector2 tmpPoint = new Vector2(r, c);
                    if (tmpPoint == _lastPos)
                    {
                        continue;
                    }

                    if (!canEnterPoint(tmpPoint, claimedGrid))
                    {
                        continue;
                    }

                    int tmpVal = pointScore(tmpPoint, claimedGrid);
                    if (tmpVal > pointWeight)
                    {
                        nextPoint = tmpPoint;
                        pointWeight = tmpVal;
                    }
                }
            }

            // Written only when a search ran; otherwise _nextPoint keeps its existing value.
            _nextPoint = nextPoint;
        }

        // Recorded on every turn, even when no search ran, so the next search excludes this tile.
        _lastPos = _gridPos;
    }

    /// <summary>
    /// Scores a candidate tile. It gets -1 per track piece and +3 per money piece, plus 1 if it
    /// shares a row or column with the villain. Each in-grid neighbour then adds 1 if it holds money
    /// and 1 if it is enterable, or subtracts 1 if it is unenterable and held by a matching claimer.
    /// Example: an orthogonal tile with one money piece, five enterable neighbours and one
    /// neighbour blocked by a train claimer scores 3 + 1 + 5 - 1 = 8.
    /// </summary>
    protected int pointScore(Vector2 point, List<GridPiece>[][] claimedGrid)
    {
        int score = 0;

        List<GridPiece> pieces = PlayState.instance.currentGridInhabitants(point);
        foreach (var piece in pieces)
        {
            if (piece.hasType(TYPES.TRACK))
            {
                score -= 1;
            }
            if (piece.hasType(MONEY_TYPE))
            {
                score += 3;
            }
        }

        if (point.x == _gridPos.x || point.y == _gridPos.y)
        {
            score++;
        }

        for (int r = (int)point.x - 1; r <= point.x + 1; r++)
        {
            for (int c = (int)point.y - 1; c <= point.y + 1; c++)
            {
                if (r == point.x && c == point.y)
                {
                    continue;
                }

                Vector2 tmpPoint = new Vector2(r, c);
                // Off-grid neighbours are skipped before claimedGrid is indexed with their
                // coordinates.
                if (!PlayState.instance.inGrid(tmpPoint))
                {
                    continue;
                }

                bool holdsMoney = false;
                foreach (GridPiece piece in PlayState.instance.currentGridInhabitants(tmpPoint))
                {
                    if (piece.hasType(MONEY_TYPE))
                    {
                        holdsMoney = true;
                    }
                }
                if (holdsMoney)
                {
                    score++;
                }

                if (canEnterPoint(tmpPoint, claimedGrid))
                {
                    score++;
                }
                else
                {
                    // Any number of matching claimers on one tile cost only one point.
                    bool hasMatchingClaimer = false;
                    List<GridPiece> claimers = claimedGrid[(int)tmpPoint.x][(int)tmpPoint.y];
                    foreach (var claimer in claimers)
                    {
                        if (claimer.hasType(TYPES.TRAIN | VILLAIN_TYPE))
                        {
                            hasMatchingClaimer = true;
                        }

                        // The boulder test applies only to neighbours whose c is greater than
                        // point.y.
                        if (c > point.y)
                        {
                            if (claimer.hasType(TYPES.BOULDER))
                            {
                                hasMatchingClaimer = true;
                            }
                        }
                    }
                    if (hasMatchingClaimer)
                    {
                        score--;
                    }
                }
            }
        }

        return score;
    }

    /// <summary>
    /// The villain may share a tile with itself and with any claimer except dangers, villains and
    /// damsels.
    /// </summary>
    protected override bool canOverlapWithClaimer(GridPiece claimer)
    {
        if (claimer == this)
        {
            return true;
        }
        if (claimer.hasType(TYPES.DANGER | TYPES.ANIMAL | TYPES.PASSENGER))
        {
            return false;
        }
        
        return true;
    }

    public override void die()
    {
        // Adds 4 to damselsDefeated only while _alive is true and procMode is on.
        if (_alive && PlayState.procMode)
        {
            PlayState.instance.damselsDefeated += 4;
        }
        base.die();
    }
}
