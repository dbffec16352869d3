using form;
using java.lang;
using kairo.unity.ui;
using surface;
using system;
using UnityEngine;

namespace main
{
	/// <summary>
	/// The start class: Unity creates it and calls Awake, Start, then Update every frame.
	/// </summary>
	public class Main : MonoBehaviour
	{
		private static Main instance_;

		/** 起動処理のスレッド (起動画面が読み込みを終えてから) */
		private JThread service_;

		public static Main GetInstance()
		{
			return instance_;
		}

		void Awake()
		{
			instance_ = this;
			new IApplication(FormManager.GetInstance());
			// The derived singletons come first: each GetInstance casts the instance_ of its base.
			// The service creates the billing, friend and lineup managers.
			KairoService.GetInstance();
			system.notification.MyNotify.GetInstance();
			system.lobi.MyLobi.GetInstance();
			system.install.MyInstall.GetInstance().Init();

			AppData apdat = AppData.GetInstance();
			apdat.frmBoot_ = new BootForm();
			apdat.frmTitle_ = new TitleForm();
			apdat.frmGame_ = new GameForm();
			SurfaceManager.Setup();
		}

		void Start()
		{
			KairoService.GetInstance().Init();
			FormManager.GetInstance().Push(AppData.GetInstance().frmBoot_);
		}

		void Update()
		{
			Canvas.GetInstance().Tick();
			if (IApplication.GetCurrentApp().IsFinished()) {
				return;
			}
			// The service starts on its own thread once the boot form has loaded the system data and
			// the game's resources (the sounds come last), while the boot form is still up; its
			// startup waits while the forms it shows are up, and the boot goes on to the title when
			// they have closed.
			if (service_ == null && AppData.GetInstance().resSound_ != null) {
				service_ = new JThread(delegate() {
					KairoService.GetInstance().Start();
				});
				service_.Start();
			}
			KairoService.GetInstance().Update();
		}
	}
}
