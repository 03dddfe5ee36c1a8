/*
 * Empty base class for the game-loop states; it adds nothing to State.
 */
using UnityEngine;

public class GameLoopState : State
{
}
