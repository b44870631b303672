using UnityEngine;

Host.Boot(typeof(GameStarter).Assembly);
