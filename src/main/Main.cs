using kairo.unity.ui;
using UnityEngine;

namespace main
{
	/// <summary>
	/// The start class: Unity creates it and calls Awake, Start, then Update every frame.
	/// </summary>
	public class Main : MonoBehaviour
	{
		private static Main instance_;

		public static Main GetInstance()
		{
			return instance_;
		}

		void Awake()
		{
			instance_ = this;
		}

		void Start()
		{
		}

		void Update()
		{
			Canvas.GetInstance().Tick();
		}
	}
}
