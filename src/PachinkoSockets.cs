/*
 * Builds a ring of prize sockets, one every 0.15 s, with their colliders off and the ring shrunk.
 * When the player leaves this trigger while in pachinko, the ring scales up. After 1.5 s the
 * colliders are enabled and the pins appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class PachinkoSockets : MonoBehaviour
{
	[SerializeField]
	private Transform _socketsContainer;

	[SerializeField]
	private GameObject _socketPrefab;

	[SerializeField]
	private int _amount = 8;

	[SerializeField]
	private float _collapsedScale = 0.78f;

	private List<Collider> _socketsColliders;

	[SerializeField]
	private int[] _prizeAmounts;

	[SerializeField]
	private Transform _pinsContainer;
	
	public static event Action OnPassedTrigger;

	private bool _isExpanded = false;
	private void Start()
	{
		_socketsColliders = new List<Collider>();
		CreateSockets();
		_socketsContainer.localScale = Vector3.one * _collapsedScale;
	}

	private void CreateSockets()
	{
		StartCoroutine(CreateSocketsCor());
	}

	private IEnumerator CreateSocketsCor()
	{
		for (var i = 0; i < _amount; i++) {
			yield return new WaitForSeconds(0.15f);

			var socket = Instantiate(_socketPrefab, transform);

			// Integer division spreads the sockets evenly, so 8 sockets sit 45 degrees apart.
			socket.transform.localRotation = Quaternion.Euler(new Vector3(0, i * 360 / _amount, 0));

			_socketsColliders.Add(socket.GetComponentInChildren<Collider>());
			
			
			// Prize i goes to socket i, so _prizeAmounts needs at least _amount entries.
			socket.GetComponentInChildren<Socket>().Set(_prizeAmounts[i]);
		}
		foreach (var socketsCollider in _socketsColliders) {
			socketsCollider.enabled = false;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (_isExpanded || !Player.instance.IsInPachinko) {
			return;
		}

		LeanTween.scale(_socketsContainer.gameObject, Vector3.one, 0.3f).setEaseOutBack();
		StartCoroutine(EnableColliders());
		
		OnPassedTrigger.SafeInvoke();
		// Static subscribers are dropped after the first call, so they hear it once.
		OnPassedTrigger = null;
	}

	private IEnumerator EnableColliders()
	{
		yield return new WaitForSeconds(1.5f);
		foreach (var socketsCollider in _socketsColliders) {
			socketsCollider.enabled = false;
			socketsCollider.enabled = true;

		}

		_pinsContainer.gameObject.SetActive(true);
		_isExpanded = true;
	}
}
