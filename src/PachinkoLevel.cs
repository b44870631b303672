/*
 * Builds a pachinko stage. Start stacks one hidden bumper line for each coinRows entry, 5 units
 * apart. One second after the sockets' trigger is passed, all lines scale in. When a socket
 * finishes its transaction, the whole stage shrinks and its twirl particles are released. Both
 * static events are unsubscribed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class PachinkoLevel : MonoBehaviour
{
    [SerializeField] private Transform _bumpersContainer;
    [SerializeField] private CoinBumpersLine _bumperLinePrefab;
    private System.Collections.Generic.List<CoinBumpersLine> _bumperLines;
    [SerializeField] int[] coinRows;
    [SerializeField] private ParticleSystem _twirlParticles;
    private void Start()
    {
        PachinkoSockets.OnPassedTrigger += OnPassedTriggers;
        _bumperLines = new System.Collections.Generic.List<CoinBumpersLine>();

        for (int i = 0; i < coinRows.Length; i++)
        {
            var line = Instantiate(_bumperLinePrefab, _bumpersContainer);
            line.transform.localPosition = Vector3.up * i * 5;
            // The integer Random.Range excludes its maximum, so each row gets 3 or 4 bumpers.
            var amountInRow = UnityEngine.Random.Range(3, 5);
            // Coins per bumper use integer division: 3 bumpers give 5*2 = 10 each and 4 give 5*1 =
            // 5. Even rows spin one way and odd rows the other, at 10 to 30. A size of 4/n shrinks
            // the bumpers in fuller rows.
            line.GenerateBumpers(amountInRow, 5 * (6 / amountInRow), ((i % 2 == 0) ? 20 : -20) * UnityEngine.Random.Range(0.5f, 1.5f), 4f / amountInRow);
            line.transform.localRotation=Quaternion.Euler(new Vector3(0, (i % 2 == 0) ? 0 : 45, 0));
            // Lines start at zero scale and stay hidden until DelayedBumpersOut scales them to
            // one.
            line.transform.localScale = Vector3.zero;
            _bumperLines.Add(line);
        }
        Socket.FinishedTransaction += OnFinish;
    }

    private void OnFinish()
    {

        var targetScale = Vector3.one * 0.7f;
        targetScale.y = 1;
        LeanTween.scale(gameObject, targetScale, 0.5f).setEaseInBack();

        // The particles are moved under the tower so they outlive this stage, which
        // SegmentsCreator destroys 0.5 s after the transaction.
        _twirlParticles.transform.SetParent(SegmentsCreator.instance.transform);
        _twirlParticles.Play();
    }

    private void OnPassedTriggers()
    {
        StartCoroutine(DelayedBumpersOut());
    }

    private IEnumerator DelayedBumpersOut()
    {
        yield return new WaitForSeconds(1);
        foreach(var row in _bumperLines)
        {
            LeanTween.scale(row.gameObject, Vector3.one, 0.3f).setEaseOutBack();
        }
    }

    private void OnDestroy()
    {
        PachinkoSockets.OnPassedTrigger -= OnPassedTriggers;
        Socket.FinishedTransaction -= OnFinish;
    }
}
