/*
 * Collectible that waits in its cell until a train or rock shares it. A train adds the amount to
 * PlayState's money and shows a "+$" label. A rock shows a red label instead. Either way the
 * matching sound plays if it is idle and the piece dies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Money : GridPiece
{
    protected static AudioSource moneySound;
    protected static AudioSource squishSound;

    protected int _amount;
	
	public int amount {
		get { return _amount; }
		set { _amount = value; }
	}

    public override void init()
    {
        base.init();

        _type = MONEY_TYPE;
        // An amount still zero at init falls back to 500, so a value set before init is kept.
        if (_amount == 0)
        {
            _amount = 500;
        }

        if(moneySound == null)
        {
            moneySound = GameObject.Find("moneysound").GetComponent<AudioSource>();
        }
        if(squishSound == null)
        {
            squishSound = GameObject.Find("squishsound").GetComponent<AudioSource>();
        }
    }

    public override void performTurn(List<GridPiece>[][] claimedGrid)
    {
        if (!_alive)
        {
            return;
        }

        List<GridPiece> currentInhabitants = PlayState.instance.currentGridInhabitants(_gridPos);
        // Only the first train or rock found counts, and break stops a second payout in the same
        // turn.
        foreach (GridPiece gp in currentInhabitants)
        {
            if (gp.hasType(TRAIN_TYPE))
            {
                PlayState.instance.money += _amount;
                PlayState.instance.addText("+$" + _amount.ToString(), _gridPos);
                if (!moneySound.isPlaying)
                {
                    moneySound.Play();
                }
                die();
                break;
            }
            else if (gp.hasType(ROCK_TYPE))
            {
                PlayState.instance.addText("$x", _gridPos, 0.5f, Color.red);
                if (!squishSound.isPlaying)
                {
                    squishSound.Play();
                }
                die();
                break;
            }
        }
    }
}
