using System;
using velmeren.lang;

namespace velmeren.fenvozo.admin
{

/**
* AdminAbout
*
* 
*/
public sealed class AdminAbout
{
    /*
    * displayAbout
    * Builds and displays the display about form.
    * @param context the admin context
    */
    public static void  displayAbout(AdminContext context)
    {
        // Sets the form here as well as in doAbout, so this public method also works when called
        // directly.
        context.setForm("about");
        
        // make the output item
        String item = AdminUtils.getTemplate(context.template);
        
        // replace the error message
        item = DString.replace(item, "%error_message%", String.Concat(context.error_message));
        
        // display release info
        item = DString.replace(item, "%release%", DString.replace(fenvozo.getReleaseInfo(), "\n", "<br>"));
        
        // send the item
        AdminUtils.sendItem(context, item);
    }
    
    /**
    * doAbout
    * Performs the action indicated by the active form.
    * @param context the admin context
    */
    public static void  doAbout(AdminContext context)
    {
        // indentify active form
        context.setForm("about");
        
        // get the action
        String action = AdminUtils.getAction(context);

        // if no action, display the form
        if (action == null)
            displayAbout(context);
        
        // else branch into the appropriate action handler
        else
        {
            // Matching is exact and case-sensitive. "ok" returns to the control panel, and any
            // unrecognized action redisplays this form instead of failing. action is non-null
            // here, so Equals cannot throw.
            if (action.Equals("help"))
                AdminUtils.help(context);
            else if (action.Equals("ok"))
                AdminCPanel.displayCPanel(context);
            else
                displayAbout(context);
        }
    }
}

} // namespace velmeren.fenvozo.admin
