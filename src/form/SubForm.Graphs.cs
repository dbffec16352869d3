using java.lang;
using java.util;
using kairo.unity.ui;
using main;

namespace form
{
	//<summary>
	//Graphs, aligned strings, and the form's end and resume.
	//</summary>
	public partial class SubForm : MyFormBase
	{
	//<summary>
	//Draws the graph's background: box, week lines and value lines.
	//</summary>
	private void DrawGraphBack(Graphics g, int x, int y, int w, int h)
	{
		DrawGraphBack(g, x, y, w, h, true);
	}

	//<summary>
	//Draws the graph's background: the box when bg, week lines and value lines.
	//</summary>
	private void DrawGraphBack(Graphics g, int x, int y, int w, int h, bool bg)
	{
		w++;
		h++;

		if (bg)
		{
			apdat_.DrawBox(g, x - 4, y - 2, x + w + 4, y + h + 2 + 10);
		}

		//Pixels per week and per value
		int seed_hour = ((w - 1) /47);
		// The value lines at 0, 100 and 200 use y + h - i*seed_min/100, so they land on the bottom
		// edge, the middle and roughly the top.
		int seed_min = ((h - 1) /2);
		// Starts 47 slots before the current slot (ints[2]*4 + ints[3]), so the 48 columns end at
		// the current one. For example, ints[2]=5 and ints[3]=2 make the current slot 22 and the
		// first slot -25.
		int time_tmp = apdat_.save_.ints[2] *4 +apdat_.save_.ints[3] -47 +1;
		{
			int i = 0;
			for(;i <= 47; i += 1, time_tmp += 1)
			{
				int pos_x = x +i *seed_hour;
				int pos_y1 = y +2;
				int pos_y2 = y +h -1;

				// A slot divisible by 4 starts an hour and gets a darker line and a label. C# %
				// gives 0 for negative multiples of 4 too.
				if(time_tmp %4 == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
				}
				g.DrawLine(pos_x, pos_y1, pos_x, pos_y2, 1.0F);//DrawLine
				if(time_tmp %4 == 0)
				{
					// Division truncates toward zero, so slot -4 gives 0, which becomes 12, and
					// slot -8 gives -1, which becomes 11.
					int time_disp = time_tmp / 4 +1;
					if(time_disp <= 0)
					{
						time_disp = time_disp +12;
					}
					string str_time = string.Empty + time_disp;
					g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					// Each digit is 5 pixels wide. The label is centred on the line, then clamped
					// so it stays inside [x, x+w].
					int x2 = pos_x -StringEx.Length(str_time) *5 / 2;
					if(x2 < x) x2 = x;
					if(x2 +StringEx.Length(str_time) *5 > x +w) x2 = x +w -StringEx.Length(str_time) *5;
					{
						int j = 0;
						for(;j < StringEx.Length(str_time); j += 1)
						{
							// Subtracting '0' turns the character into a digit frame index.
							// time_disp is at least 1 here, so the string has no sign.
							int num = StringEx.CharAt(str_time, j) -48;
							apdat_.resCom_.seb[16].DrawFrame(g, x2 +j *5, y +h +2, apdat_.resCom_.img, num, -1);
						}
					}
				}
			}
		}
		//Value lines
		{
			int i = 0;
			for(;i <= 200; i += 100)
			{
				if (i == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(230, 128, 128));
				}
				else
				if (i == 200)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 230));
				}
				else
				if(i == 100)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				int num_pos_y = y +h -i *seed_min /100;
				g.DrawLine(x, num_pos_y, x +w -1, num_pos_y, 1.0F);//DrawLine
			}
		}
	}

	//<summary>
	//Draws the graph's background without the box, with coloured value lines.
	//</summary>
	private void DrawGraphBack2(Graphics g, int x, int y, int w, int h)
	{
		w++;
		h++;

		int seed_hour = ((w - 1) /47);
		int seed_min = ((h - 1) /2);
		int time_tmp = apdat_.save_.ints[2] *4 +apdat_.save_.ints[3] -47 +1;
		{
			int i = 0;
			for(;i <= 47; i += 1, time_tmp += 1)
			{
				int pos_x = x +i *seed_hour;
				int pos_y1 = y +2;
				int pos_y2 = y +h -1;

				if(time_tmp == apdat_.save_.ints[2] *4 +apdat_.save_.ints[3])
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 128, 128));
					g.DrawLine(pos_x, pos_y1, pos_x, pos_y2, 1.0F);//DrawLine
				}
				else
				if(time_tmp %4 == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
					g.DrawLine(pos_x, pos_y1, pos_x, pos_y2, 1.0F);//DrawLine
				}
			}
		}
		//Value lines
		{
			int i = 0;
			for(;i <= 200; i += 100)
			{
				if (i == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(230, 128, 128));
				}
				else
				if (i == 200)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 230));
				}
				else
				if(i == 100)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				int num_pos_y = y +h -i *seed_min /100;
				g.DrawLine(x, num_pos_y, x +w -1, num_pos_y, 1.0F);//DrawLine
			}
		}
	}

	//<summary>
	//Draws the graph of one item's values.
	//</summary>
	//<param name="max">the value at the top of the graph</param>
	private void DrawGraph(Graphics g, int x, int y, int w, int h, Vector graph, int index, int thisValue, int max, int lineColor, int pointColor, bool drawPoint)
	{
		thisValue = AppData.Clamp(thisValue, 0, max);

		w++;
		h++;

		//Pixels per week and per value
		int seed_hour = ((w - 1) /47);
		// Pixels per value scaled by 100, so a value equal to max reaches the top edge. max must
		// be nonzero.
		int seed_min = ((h - 1) *100 /max);
		// ints[4]/1000 taken as a share of 24*60*60, expressed as 0..100. For example, 43,200,000
		// gives 50, so the last segment reaches half a slot.
		int graph_min = apdat_.save_.ints[4] /1000 *100 /(24 *60 *60);

		// The clip is one pixel taller than the area so lines on the bottom edge still show. It is
		// cleared at the end.
		g.SetClip(x, y, w, h +1);
		//Lines
		g.SetColor(lineColor);
		{
			int i = 0;
			for(;i < graph.Size() ; i += 1)
			{
				// Without the point, drawing stops before the last entry, so no segment runs out
				// to thisValue.
				if(!drawPoint && i == graph.Size() -1)
				{
					break;
				}
				int pos_x1 = x +i *seed_hour;
				int pos_y1 = y +h -((int[])graph.ElementAt(i))[index] *seed_min /100;

				int pos_x2, pos_y2;
				if(i == graph.Size() -1)
				{//to the current value
					pos_x2 = pos_x1 +seed_hour *graph_min /100;
					pos_y2 = y +h -thisValue *seed_min /100;
				}
				else
				{//to the next recorded value
					pos_x2 = pos_x1 +seed_hour;
					pos_y2 = y +h -((int[])graph.ElementAt(i +1))[index] *seed_min /100;
				}
				g.DrawLine(pos_x1, pos_y1, pos_x2, pos_y2, 1.0F);//DrawLine
			}
		}
		//Points
		if (drawPoint)
		{
			g.SetColor(pointColor);
			// This starts at Size, so the loop runs once and only marks the current value.
			int i = graph.Size();
			for(;i < graph.Size() +1 ; i += 1)
			{
				int num, pos_x;
				if(i == graph.Size())
				{//the current value
					num = thisValue;
					pos_x = (i -1) *seed_hour +seed_hour *graph_min /100;
				}
				else
				{//a recorded value
					num = ((int[])graph.ElementAt(i))[index];
					pos_x = i *seed_hour;
				}
				if(i == graph.Size())
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 128, 0));
					// A 5-pixel orange disc, offset by one more pixel than the 3-pixel dot drawn
					// over it, forms a ring around it.
					g.FillArc(x +pos_x -1, y +h -num *seed_min /100 -1 -1, 5, 5, 0, 360);//FillArc
				}
				g.SetColor(pointColor);
				g.FillArc(x +pos_x, y +h -num *seed_min /100 -1, 3, 3, 0, 360);//FillArc
			}
		}
		g.ClearClip();
	}

	//<summary>
	//Draws a string right-aligned.
	//</summary>
	private void DrawStringR(Graphics g, string str, int right, int top)
	{
		Font font_tmp = g.GetFont((Font)null);
		g.DrawString(str, right -font_tmp.StringWidth(str), top);
	}

	//<summary>
	//Draws a string centred.
	//</summary>
	private void DrawStringC(Graphics g, string str, int center, int top)
	{
		Font font_tmp = g.GetFont((Font)null);
		g.DrawString(str, center -font_tmp.StringWidth(str) /2, top);
	}

	//<summary>
	//Frees the event images and, for the enemy list away from the sea chart, the map's resources.
	//</summary>
	public override bool Finish()
	{
		base.Finish();

		if(resEvents_ != null)
		{
			{
				// Each slot is set to null after Dispose, so a later Finish finds null and skips
				// the block.
				int i = resEvents_.Length -1;
				for(;i >= 0; i--)
				{
					if(resEvents_[i] != null)
					{
						resEvents_[i].Dispose();
					}
					resEvents_[i] = null;
				}
			}
			resEvents_ = null;
		}
		if(type_ == TYPE_ENEMY_SELECT && apdat_.frmGame_.state_ != GameForm.STATE_MAP)
		{
			// Exceptions from Dispose are swallowed, so Finish still returns true. The references
			// after the one that threw stay set.
			try
			{
				if(apdat_.resMap_ != null)
				{
					apdat_.resMap_.Dispose();
				}
				apdat_.resMap_ = null;
				if(apdat_.resBattleImg_ != null)
				{
					apdat_.resBattleImg_.Dispose();
				}
				apdat_.resBattleImg_ = null;
				if(apdat_.resCountry_ != null)
				{
					apdat_.resCountry_.Dispose();
				}
				apdat_.resCountry_ = null;
			}
			catch(System.Exception)
			{
			}
		}

		return true;
	}
	//<summary>
	//Called when the form resumes.
	//</summary>
	public override bool Resume()
	{
		base.Resume();

		return true;
	}
	}
}
