<html>
<head>
<title>fenvozo administration - Create a directory</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Create a directory</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="filesys_create">
<div class="error">%error_message%</div>
<input type="hidden" name="basedir" value="%basedir%">
<p>In %basedir%: %message%</p>
<table class="fields">
<tr><td>%field_name%</td><td><input type="text" name="value" value="%value%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
<input type="submit" name="action" value="Cancel">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
