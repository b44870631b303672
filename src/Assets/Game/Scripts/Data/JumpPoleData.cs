/*
 * An empty data type that GameManager passes as the first type argument to its HyperGame base.
 */
using Assets.Game.Scripts.Gameplay;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Game.Scripts.Data
{
    public class JumpPoleData
    {
    }
}
