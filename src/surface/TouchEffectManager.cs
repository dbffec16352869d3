/*
 * Shows short-lived touch effects over surfaces, held by a single manager. AddEffect reuses a
 * pooled effect object that is not active, or grows the pool, then initialises it and appends it
 * to the active list. Each frame the manager draws every active effect and then advances them,
 * dropping each after 8 steps of 50 ms. The removal methods filter only the active list by
 * surface, effect id or component, so removed objects stay pooled for reuse.
 */
using System;
using JSystem = java.lang.JSystem;

using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;

namespace surface
{
public class TouchEffect
{
	/// <summary>
	/// Its position and scale ratio place the effect; x_ and y_ are in the surface's unscaled
	/// units.
	/// </summary>
	public kairo.unity.surface.SurfaceBase surface_;
	public float x_, y_;
	/// <summary>
	/// Units per second, integrated by Frame; Init zeroes velocity and acceleration.
	/// </summary>
	public float vx_, vy_;
	public float ax_, ay_;
	public long time_;
	/// <summary>
	/// Key of the touched component, or 0 when none was given; component removals match on it.
	/// </summary>
	public long key_;
	public int id_;
	/// <summary>
	/// For ID_BUTTON an object array of an Image and a float array giving drawn width and height,
	/// then a source rectangle; ID_BUILDTAB does not read it.
	/// </summary>
	public object arg_;
	
	/// <summary>
	/// Lets each Frame integrate over the real time since the previous one.
	/// </summary>
	internal long lastFrameTime_;
	
	public const int ID_BUTTON = 0;
	public const int ID_BUILDTAB = 1;
	public const int ID_HUMAN = 2;
	public const int ID_MAPCHIP = 3;
	
	public TouchEffect()
	{
	}
	
	public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
	{
		Init(surface, id, x, y, component, null);
	}
	
	public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
	{
		surface_ = surface;
		id_ = id;
		x_ = x;
		y_ = y;
		time_ = lastFrameTime_ = JSystem.CurrentTimeMillis();
		arg_ = arg;
		key_ = 0;
		if (component != null) {
			key_ = component.GetKey();
		}
		vx_ = vy_ = 0;
		ax_ = ay_ = 0;
	}
	
	public bool Frame()
	{
		// Returning true asks the manager to remove the effect, e.g. 420 ms elapsed gives step 8
		// and removal.
		int lifeSteps = 8;
		
		int timeLag = ((int) (JSystem.CurrentTimeMillis()-time_))/50;
		if (timeLag >= lifeSteps) {
			return true;
		}
		
		double oldVx = vx_, oldVy = vy_;
		
		double frameTime = (JSystem.CurrentTimeMillis() - lastFrameTime_)/1000.0;
		x_ += (float) (vx_*frameTime);
		y_ += (float) (vy_*frameTime);
		
		vx_ += (float) (ax_*frameTime);
		vy_ += (float) (ay_*frameTime);
		
		// When acceleration flips a velocity's sign it stops at zero, e.g. vx 10 with ax -100 over
		// 0.2 s gives -10, which becomes 0.
		if (oldVx>=0 && vx_<0 || vx_>=0 && oldVx<0) {
			vx_ = 0;
		}
		if (oldVy>=0 && vy_<0 || vy_>=0 && oldVy<0) {
			vy_ = 0;
		}
		
		lastFrameTime_ = JSystem.CurrentTimeMillis();
		
		return false;
	}
	
	public void Draw(Graphics g)
	{
		// Percentage to factor, e.g. 150 becomes 1.5.
		float ratio = surface_.GetScaleRatio()/100;
		int timeLag = ((int) (JSystem.CurrentTimeMillis()-time_))/50;
		if (id_ == ID_BUTTON) {
			object[] data = (object[]) arg_;
			Image img = (Image) data[0];
			float[] floats = (float[]) data[1];
			
			// 1/ alpha 160 - timeLag * 18
			int alpha = 160 - 18 * timeLag;
			// E.g. step 3 gives 106; from step 9 the effect is not drawn.
			if (alpha <= 0) {
				return;
			}
			
			// 2/ dimension
			float deltaW = 2.5f * timeLag * ratio;
			float deltaH = 2.5f * timeLag * ratio;
			
			// 3/ location x-delta/2 y-delta/2
			float locX = surface_.GetX() + x_*ratio - deltaW/2f;
			float locY = surface_.GetY() + y_*ratio - deltaH/2f;
			
			float tdw = floats[0]*ratio;
			float tdh = floats[1]*ratio;
			// Mode 1 applies the fading alpha; mode 0 is set again after so later drawing is
			// unaffected.
			g.SetRenderMode(1, alpha, 255-alpha);
			g.DrawScaledImage(img,
					locX, locY, tdw+deltaW, tdh+deltaH,
					(int) (floats[2]+0.5f), (int) (floats[3]+0.5f), (int) (floats[4]+0.5f), (int) (floats[5]+0.5f));
			g.SetRenderMode(0, 255, 0);
		} else if (id_ == ID_BUILDTAB) {
			main.AppData apdat = main.AppData.GetInstance();
			// Entry 1 picks the image, entries 2 to 5 give the source rectangle, and 6 and 7
			// offset the touch point.
			int[] sp = apdat.resCom_.seb[4].GetSprite(1, 0);
			// Fades faster than the button effect, 20 per step from 180, while growing 3 units per
			// step.
			int alpha = 180 - 20 * timeLag;
			if (alpha <= 0) {
				return;
			}
			float deltaW = 3 * timeLag * ratio;
			float deltaH = 3 * timeLag * ratio;
			float locX = surface_.GetX() + (x_ + sp[6]) * ratio - deltaW/2f;
			float locY = surface_.GetY() + (y_ + sp[7]) * ratio - deltaH/2f;
			float tdw = sp[4]*ratio;
			float tdh = sp[5]*ratio;
			g.SetRenderMode(1, alpha, 255-alpha);
			g.DrawScaledImage(apdat.resCom_.img[sp[1]], locX, locY, tdw+deltaW, tdh+deltaH, sp[2], sp[3], sp[4], sp[5]);
			g.SetRenderMode(0, 255, 0);
		}
	}
}

public class TouchEffectManager
{
	internal static TouchEffectManager instance_;
	
	/// <summary>
	/// Frame and the removal methods walk it backward so removing an element does not shift
	/// unvisited ones.
	/// </summary>
	public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();
	
	/// <summary>
	/// Every effect ever created; AddEffect takes the first one not in effects.
	/// </summary>
	private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>();
	
	private TouchEffectManager()
	{
	}
	
	public static TouchEffectManager GetInstance()
	{
		if (instance_ != null) {
			return instance_;
		}
		instance_ = new TouchEffectManager();
		
		return instance_;
	}
	
	public void Add(TouchEffect effect)
	{
		effects.Add(effect);
	}
	
	public void Frame()
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			TouchEffect eff = effects.ElementAt(i);
			bool remove = eff.Frame();
			if (remove) {
				effects.RemoveElementAt(i);
			}
		}
	}
	
	public void Draw(Graphics g)
	{
		for (int i=0; i<effects.Size(); i++) {
			// A failing effect, e.g. with an arg of the wrong shape, is logged when printing is on
			// and skipped, so the rest still draw.
			try {
				effects.ElementAt(i).Draw(g);
			} catch(Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
			}
		}
	}
	
	public void Clear()
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			RemoveEffect(i);
		}
		effects.RemoveAllElementsKeep();
	}
	
	public void RemoveEffect(TouchEffect effect)
	{
		effects.RemoveElement(effect);
	}
	
	public void RemoveEffect(int index)
	{
		effects.RemoveElementAt(index);
	}
	
	public void RemoveSurface(SurfaceBase surface)
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			TouchEffect eff = effects.ElementAt(i);
			if (eff.surface_ == surface) {
				RemoveEffect(i);
			}
		}
	}
	
	public void RemoveId(int id)
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			TouchEffect eff = effects.ElementAt(i);
			if (eff.id_ == id) {
				RemoveEffect(i);
			}
		}
	}
	
	public void RemoveComponentId(SurfaceBase surface, int componentId)
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			TouchEffect eff = effects.ElementAt(i);
			// Compares componentId with the id TouchComponent.GetId takes from the stored key.
			if (eff.surface_ == surface && TouchComponent.GetId(eff.key_) == componentId) {
				RemoveEffect(i);
			}
		}
	}
	
	public void RemoveComponentKey(SurfaceBase surface, long componentKey)
	{
		for (int i=effects.Size()-1; i>=0; i--) {
			TouchEffect eff = effects.ElementAt(i);
			if (eff.surface_ == surface && eff.key_ == componentKey) {
				RemoveEffect(i);
			}
		}
	}
	
	public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
	{
		return AddEffect(surface, id, x, y, component, null);
	}
	
	public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
	{
		TouchEffect eff = null;
		// Search cost grows with pool size times active count.
		for (int i=0; i<effectsBuffer_.Size(); i++) {
			TouchEffect ele = effectsBuffer_.ElementAt(i);
			if (effects.Contains(ele)) {
				continue;
			}
			eff = ele;
			break;
		}
		if (eff == null) {
			effectsBuffer_.Add(eff = new TouchEffect());
		}
		eff.Init(surface, id, x, y, component, arg);
		Add(eff);
		// Returned so callers can set velocity or acceleration after Init has zeroed them.
		return eff;
	}
	
}
}
