/*
 * On start, replaces the sibling text adapter's text with the value localized for key, and skips
 * this when no localization manager exists.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Localization
{
	[RequireComponent(typeof(TextAdapter))]
	public class LocalizedText : MonoBehaviour
	{
		public string key;

		void Start()
		{
			if (LocalizationManager.instance == null)
			{
				return;
			}
			
			GetComponent<TextAdapter>().text = LocalizationManager.instance.GetLocalizedValue(key);
		}
	}
}
