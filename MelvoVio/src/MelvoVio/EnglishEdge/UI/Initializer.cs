/*
 * Reads and writes Preferences.xml under Global.ApplicationPath, moving the last viewed card and
 * the user's list of cards between that file and Global. Two static string flags tie the loader to
 * the saver: saving sets threadAbortRequest so a load still walking the list stops, and it
 * rewrites the stored list only if a load set threadFinished. Each card's options are stored as
 * one semicolon-separated attribute. Both methods catch any exception and simply return.
 */
namespace MelvoVio.EnglishEdge.UI
{
	using System;
	using System.Collections;
	using MelvoVio.EnglishEdge.OM;
	using System.Xml;

	public class Initializer
	{
		/// <summary>
		/// These flags hold "true" or "false"; the shown code only ever sets them to "true", save
		/// setting the first and a completed load the second.
		/// </summary>
		protected static string threadAbortRequest = "false";
		protected static string threadFinished = "false";

		public Initializer()
		{
		}

		/// <summary>
		/// Splitting on ';' and dropping empty pieces removes the trailing separator SaveOptionList
		/// writes: "a;b;" gives a and b.
		/// </summary>
		private static System.Collections.ArrayList LoadOptionList(string result)
		{
			ArrayList options = new ArrayList();
			string [] res = result.Split(';');

			foreach(string option in res)
			{
				if(!option.Length.Equals(0))
				{
					options.Add(option);
				}
			}

			return options;
		}

		/// <summary>
		/// Each option is followed by ';', so a and b give "a;b;"; buff starts as null, so an empty
		/// list returns null.
		/// </summary>
		private static string SaveOptionList(ArrayList optionList)
		{
			string buff = null;
			foreach(string option in optionList)
			{
				buff += option + ";";
			}
			return buff;
		}

		public static void LoadPreferencesFromFile()
		{
			try
			{
				XmlDocument doc = new XmlDocument(); 
				doc.XmlResolver = null;
				doc.Load(Global.ApplicationPath + "\\Preferences.xml");
			
				XmlElement root = doc.DocumentElement;
			
				foreach (XmlNode child in root.ChildNodes) 
				{
					if(child.Name.Equals("lastCard"))
					{
						// An empty id means no last card; the existing Global.LastViewedCard gets
						// CardId 0 rather than being replaced.
						if(!child.Attributes["id"].Value.Length.Equals(0))
						{
							Global.LastViewedCard = OM.FlashCards.GetCardById(Convert.ToInt32(child.Attributes["id"].Value));
						}
						else
						{
							Global.LastViewedCard.CardId = 0;
						}
					}
					if(child.Name.Equals("myList"))
					{
						if(!child.ChildNodes.Count.Equals(0))
						{
							foreach (XmlNode grandChild in child.ChildNodes) 
							{
								// Checked before each card so a save that has started stops the
								// load; returning here also leaves threadFinished unset.
								lock(threadAbortRequest)
								{
									if(threadAbortRequest.Equals("true"))
									{
										return;
									}
								}
								// A Card is added for every child node; one not named card keeps
								// its default fields.
								Card card = new Card();
								if(grandChild.Name.Equals("card"))
								{
									card.CardId = Convert.ToInt32(grandChild.Attributes["id"].Value);
									card.Text = grandChild.Attributes["word"].Value;
									card.Options = LoadOptionList(grandChild.Attributes["desc"].Value);
								}
								Global.MyList.Add(card); 
							}
						}
					}
				}
				// Reached only when the whole file was read with no abort and no exception.
				lock(threadFinished)
				{
					threadFinished = "true";
				}
			}
			catch(Exception)
			{
				return;
			}
		}

		public static void SavePreferencesToFile()
		{
			try
			{
				// Set first so any running load stops before the list is rewritten.
				lock(threadAbortRequest)
				{
					threadAbortRequest = "true";
				}

				XmlDocument doc = new XmlDocument(); 
				doc.XmlResolver = null;
				doc.Load(Global.ApplicationPath + "\\Preferences.xml");
			
				XmlElement root = doc.DocumentElement;
				XmlNodeList outerList = root.GetElementsByTagName("lastCard");

				// A CardId of 0 is written as an empty id, which loading reads back as 0.
				if(!Global.LastViewedCard.CardId.Equals(0))
				{
					// Needs a lastCard element with an id attribute; if either is absent, the
					// exception is caught and nothing is saved.
					outerList[0].Attributes["id"].Value = Convert.ToString(Global.LastViewedCard.CardId);
				}
				else
				{
					outerList[0].Attributes["id"].Value = string.Empty;
				}

				lock(threadFinished)
				{
					// Only after a complete load is the list rewritten; otherwise the file keeps
					// its old list and only lastCard changes.
					if(threadFinished.Equals("true"))
					{
						foreach(XmlNode e in root.ChildNodes) 
						{
							if(e.Name.Equals("myList"))
							{
								// RemoveAll clears both the children and the attributes of myList
								// before one card element is built per entry.
								e.RemoveAll();

								if(!Global.MyList.Count.Equals(0))
								{
									XmlNode outerNode;
									XmlAttribute attribute;
							
									foreach(Card card in Global.MyList)
									{
										outerNode = doc.CreateNode(XmlNodeType.Element,"card","");
										attribute = doc.CreateAttribute("id"); 
										attribute.Value = Convert.ToString(card.CardId); 
										outerNode.Attributes.Append(attribute); 
										
										attribute = doc.CreateAttribute("word"); 
										attribute.Value = card.Text; 
										outerNode.Attributes.Append(attribute); 

										attribute = doc.CreateAttribute("desc"); 
										attribute.Value = SaveOptionList(card.Options); 
										outerNode.Attributes.Append(attribute); 
										e.AppendChild(outerNode);
									}
								}
							}
						}
					}
				}
				doc.Save(Global.ApplicationPath + "\\Preferences.xml");
			}
			catch(Exception)
			{
				return;
			}
		}
	}
}
