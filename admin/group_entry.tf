<html>
<head>
<title>fenvozo administration - Group</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Group</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="group_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Group</td><td><input type="text" name="group" value="%group%" size="40"></td></tr>
<tr><td>Users</td><td><select name="users" multiple size="10">
%users%</select></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
