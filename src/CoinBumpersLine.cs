/*
 * Spawns a ring of coin bumpers around this object and sets the attached Rotator's speed to
 * rotationY. GenerateBumpers starts a coroutine that adds the bumpers one at a time, 0.15 s apart,
 * spaced evenly around the Y axis.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rotator))]
public class CoinBumpersLine : MonoBehaviour
{
    [SerializeField] private GameObject _coinsBumperPrefab;
    [SerializeField] private Rotator _rotator;

    public void GenerateBumpers(int amountInARow, int coinsPerBumper, float rotationY, float size = 1)
    {
        _rotator.speed = rotationY;
        StartCoroutine(DelayedCreation(amountInARow, coinsPerBumper, rotationY, size));
    }
    private IEnumerator DelayedCreation(int amountInARow, int coinsPerBumper, float rotationY, float size)
    {
        for (int i = 0; i < amountInARow; i++)
        {
            yield return new WaitForSeconds(0.15f);
            var g = Instantiate(_coinsBumperPrefab, transform);
            // The angle uses integer maths with i*360 taken first. With 3 bumpers this gives 0,
            // 120 and 240; with 7 it truncates, so i=1 gives 51. With amountInARow 0 the loop
            // never runs.
            g.transform.localRotation = Quaternion.Euler(new Vector3(0, i * 360 / amountInARow, 0));
            g.GetComponentInChildren<CoinsBumper>().Init(coinsPerBumper);

            // To help fit small bumpers into spaces
            Vector3 scale = Vector3.one * size;
            // Only X and Y follow size; depth stays at 1.
            scale.z = 1;
            g.transform.localScale = scale;
        }
    }
}
