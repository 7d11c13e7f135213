/*
 * Builds a credits list from the localized strings containing "authors" and scrolls it upward in a
 * loop. Start puts the first two strings in the two template Text objects, clones a template for
 * each further string, and stacks the rows downward. It then records how far the parent must rise.
 * Update moves the parent up 100 units per second and drops it back to -600 once it passes that
 * height.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour
{
    public Text HeaderText;
    public Text BodyText;

    public float HeaderSpacing;
    public float BodySpacing;

    private float fullUp;
    private RectTransform textParent;
    private game.TextReplaceController _textReplaceController;

    void Start ()
	{
	    _textReplaceController = game.GameController.Instance.GetTextReplaceController();

        // Each spacing becomes a row pitch: the configured gap plus the template's own height.
        HeaderSpacing += HeaderText.rectTransform.sizeDelta.y;
        BodySpacing += BodyText.rectTransform.sizeDelta.y;
        textParent = HeaderText.transform.parent.GetComponent<RectTransform>();
        textParent.anchoredPosition = new Vector2(0, -600);

        string[] allAuthors = _textReplaceController.GetStringsContains("authors");
	    // With fewer than two strings, fullUp stays zero, so Update still loops the empty parent
	    // from -600 to 0.
	    if (allAuthors.Length < 2)
	        return;

	    // The list starts with both templates, so index i in it matches index i in allAuthors.
	    var bodyTextsList = new List<Text> (allAuthors.Length) {HeaderText, BodyText};

        var yFullTextPosition = HeaderText.rectTransform.anchoredPosition.y - BodySpacing;
        BodyText.rectTransform.anchoredPosition = new Vector2(0, yFullTextPosition);
	    for (int i = 2; i < allAuthors.Length; i++)
	    {
	        // Strings that fail IsFullName become header-styled rows, so each row's style and gap
	        // depend on its own text.
	        var isHeader = !IsFullName(allAuthors[i]);
            yFullTextPosition -= isHeader ? HeaderSpacing : BodySpacing;
            var textStyle = isHeader ? HeaderText : BodyText;
            var newText = Instantiate(textStyle, textParent);
	        bodyTextsList.Add(newText);
            bodyTextsList[i].rectTransform.anchoredPosition = new Vector2(0, yFullTextPosition);
	        bodyTextsList[i].text = allAuthors[i];
        }
	    HeaderText.text = allAuthors[0];
	    BodyText.text = allAuthors[1];
	    // Example: with the header at 0, a body pitch of 50 and one header row of pitch 80, the
	    // last row sits at -130, so fullUp is 180.
	    fullUp = BodySpacing - yFullTextPosition;
	}

    private bool IsFullName(string str)
    {
        // A full name needs a space followed by a character that is not a digit and equals its
        // upper case: "Ab Cd" passes, while "ab cd" and "Level 2" fail; a non-letter after the
        // space also passes.
        var spaceIndex = str.IndexOf(' ');
        if(spaceIndex < 0 || spaceIndex + 1 >= str.Length)
            return false;
        char firstChar = str[spaceIndex + 1];
        if (char.IsDigit(firstChar))
            return false;
        return char.ToUpper(firstChar) == firstChar;
    }

    void Update()
    {
	    if (textParent.anchoredPosition.y > fullUp)
	        textParent.anchoredPosition = new Vector2(0, -600);
        textParent.anchoredPosition += new Vector2(0, Time.deltaTime * 100);
    }
}
