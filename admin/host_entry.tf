<html>
<head>
<title>fenvozo administration - Virtual host</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Virtual host</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="host_entry">
<div class="error">%error_message%</div>
<input type="hidden" name="key" value="%key%">
<table class="fields">
<tr><td>Host name</td><td><input type="text" name="hostname" value="%hostname%" size="40"></td></tr>
<tr><td>Root directory</td><td><input type="text" name="root_directory" value="%root_directory%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
