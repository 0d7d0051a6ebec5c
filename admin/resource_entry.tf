<html>
<head>
<title>fenvozo administration - Resource</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Resource</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="resource_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Resource (URI prefix)</td><td><input type="text" name="alias" value="%alias%" size="40"></td></tr>
<tr><td>Realm</td><td><select name="realms">
%realms%</select> <input type="submit" name="action" value="Change"> (%realm%)</td></tr>
<tr><td>Access control lists</td><td><select name="acls" multiple size="10">
%acls%</select></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
