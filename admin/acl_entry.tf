<html>
<head>
<title>fenvozo administration - Access control list</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Access control list</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="acl_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Access list</td><td><select name="access_list">
%access_lists%</select></td></tr>
<tr><td>Access rights</td><td><select name="access_rights" multiple size="10">
%access_rights%</select></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
