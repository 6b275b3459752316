/*
 * Builds small HTML pages as strings by concatenation, each with the same pale green body and a
 * borderless table. FormatWord, FormatQuestion and FormatQuestionForReview lay out a list of
 * options as one row each, with a 1-based number in a narrow left cell and the option text in a
 * wide right cell. FormatQuestion turns each number into a link, and FormatQuestionForReview
 * colours rows by the correct and chosen answers. FormatSummary lays out a test's counts as label
 * and value rows and uses FormatTimeTaken to show the time.
 */
namespace MelvoVio.EnglishEdge.UI
{
	using System;
	using System.Collections;
	using MelvoVio.EnglishEdge.OM;

	public class HTMLFormatter
	{
		public HTMLFormatter()
		{
			
		}

		/// <summary>
		/// A null options list gives a page with an empty table; each item enters the page through
		/// string concatenation.
		/// </summary>
		public static string FormatWord(System.Collections.ArrayList options)
		{
			string objStr = "<html><body bgcolor=#F0FFF0 width=100%>";		
			objStr += "<table border=0>";
			if(options != null)
			{
				// Counting from 1 to Count makes i the shown number and i - 1 the list index, so
				// three options are numbered 1, 2 and 3.
				for (int i = 1; i <= options.Count; i++)
				{
					objStr += "<tr>";		
					objStr += "<td align=center valign=top width=20%>" + 
						"<font face=verdana size=2><b>" + i.ToString() + "</b></font></td>";
					objStr += "<td valign=top width=80%>" +
						"<font face=verdana size=4>" + 
						options[i - 1] + 
						"</font></td>";
					objStr += "</tr>";			
				}
			}
			objStr += "</table></body></html>";
			return objStr;
		}

		/// <summary>
		/// correctOption and userResponse are 1-based positions matching the shown numbers; a value
		/// outside 1..Count matches no row.
		/// </summary>
		public static string FormatQuestionForReview(ArrayList options, int correctOption, int userResponse)
		{
			string objStr = "<html><body bgcolor=#F0FFF0 width=100%>";
			objStr += "<table border=0>";
			if(options != null)
			{
				for (int i = 1; i <= options.Count; i++)
				{
					objStr += "<tr>";
					objStr += "<td align=center valign=top width=20%>" + 
						"<font face=verdana size=2><b>" + i.ToString() + "</b></font></td>";
					// The correct option is tested first, so it stays green even when the user
					// chose it; with correctOption 2 and userResponse 3, row 2 is bold green, row
					// 3 bold red and the rest black.
					if(i.Equals(correctOption))
					{
						objStr += "<td valign=top width=80%>" +
							"<font face=verdana size=4 color=#008000><b>" + 
							options[i - 1] + 
							"</b></font></td>";
					}
					else if(i.Equals(userResponse) && !userResponse.Equals(correctOption))
					{
						objStr += "<td valign=top width=80%>" +
							"<font face=verdana size=4 color=#FF0000><b>" + 
							options[i - 1] + 
							"</b></font></td>";
					}
					else
					{
						objStr += "<td valign=top width=80%>" +
							"<font face=verdana size=4 color=#000000>" + 
							options[i - 1] + 
							"</font></td>";
					}
					
					objStr += "</tr>";			
				}
			}
			objStr += "</table></body></html>";
			return objStr;
		}

		/// <summary>
		/// Unlike the other option formatters, options is not checked for null, and each item is
		/// converted with ToString.
		/// </summary>
		public static string FormatQuestion(string question, ArrayList options)
		{
			string objStr = "<html><body bgcolor=#F0FFF0 width=100%>";

			objStr += "<table border=0>";
			for (int i = 1; i <= options.Count; i++)
			{
				objStr += "<tr>";
				// The link target is the bare number, e.g. <a href=2>, so the option's position is
				// carried by the link itself.
				objStr += "<td align=center valign=top width=20%>" + 
					"<a href=" + 
					i.ToString() + 
					"><font face=verdana size=2><b>" + 
					i.ToString() + 
					".</b></font></a></td>";
				objStr += "<td valign=top width=80%>" +
					"<font face=verdana size=4>" + 
					options[i - 1].ToString() + 
					"</font></td>";
				objStr += "</tr>";			
			}
			objStr += "</table></body></html>";
			return objStr;
		}

		public static string FormatSummary(OM.Test test)
		{
			string objStr = "<html><body bgcolor=#F0FFF0 width=100%>";		
			// The first row is empty and only fixes the column widths: labels take 60%, values the
			// rest.
			objStr += "<table border=0><tr><td width=60%></td><td></td></tr>";
	
			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Total Questions:</b></font></td>";
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				test.QuestionLimit.ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	
	
			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Time Taken:</b></font></td>";
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				FormatTimeTaken(test.TimeTaken) + 
				"</b></font></td>";
			objStr += "</tr>";	

			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Attempted:</b></font></td>";
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				test.TotalResponse.ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	
	
			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Correct:</b></font></td>";
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				test.TotalCorrect.ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	

			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Incorrect:</b></font></td>";
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				test.TotalIncorrect.ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	

			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Skipped:</b></font></td>";
			// Skipped counts questions reached but not answered: 10 reached with 7 responses gives
			// 3.
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				(test.CurrentQuestionNumber - test.TotalResponse).ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	

			objStr += "<tr>";
			objStr += "<td align=right valign=top>" +
				"<font face=verdana size=4><b>Missed:</b></font></td>";
			// Missed counts questions never reached: a limit of 20 with 10 reached gives 10.
			objStr += "<td align=left valign=top>" +
				"<font face=verdana size=4><b>" + 
				(test.QuestionLimit - test.CurrentQuestionNumber).ToString() + 
				"</b></font></td>";
			objStr += "</tr>";	

			objStr += "</table></body></html>";
			return objStr;
		}

		/// <summary>
		/// time is in seconds; the result is hh:mm:ss when it reaches an hour and mm:ss otherwise,
		/// so 3725 gives hours 1, minutes 2, seconds 5 and "01:02:05", while 125 gives "02:05".
		/// </summary>
		private static string FormatTimeTaken(int time)
		{
			int hours = time/3600;
			int minutes = (time % 3600)/60;
			// This is what is left after whole hours and minutes, the same as time % 60 for
			// non-negative time.
			int seconds = time - (hours * 3600) - (minutes * 60);

			if(hours != 0)
			{
				return hours.ToString("00") + ":" + 
					minutes.ToString("00") + ":" + 
					seconds.ToString("00");
			}
			else
			{
				return minutes.ToString("00") + ":" + 
					seconds.ToString("00");
			}
		}
	}
}
