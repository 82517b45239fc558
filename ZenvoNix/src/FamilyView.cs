/*
 * Shows one family's name, a progress bar of CountOK over CountGoal, and its own image once that
 * ratio reaches 1, else an empty placeholder image.
 */
using System;
using Xamarin.Forms;
using GameEngine;

namespace ZenvoNix
{
	public partial class FamilyView : ContentView
	{
		public FamilyView(FamilyProgress inFamily)
		{
			InitializeComponent();

			// The float cast avoids integer division: 3 of 4 gives 0.75, not 0.
			float level = ((float)inFamily.CountOK / inFamily.CountGoal);

			nameFamily.Text = inFamily.Name;
			progressFamily.Progress = level;

			if (level >= 1)
			{
				imgFamily.Source = GetSource(inFamily.Name);
			}
			else
			{
				imgFamily.Source = ImageSource.FromStream(() => { return GameController.setup.GetImageStream("F_empty.png"); });
			}
		}

		ImageSource GetSource(string inName)
		{
			string updatedName = inName.Replace("ë", "e").Replace("é", "e");
			return ImageSource.FromStream(() => { return GameController.setup.GetImageStream("F_" + updatedName + ".png"); });
		}

	}
}
