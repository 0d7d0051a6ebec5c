<html>
<head>
<title>fenvozo administration - Delete</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Delete</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="filesys_delete">
<div class="error">%error_message%</div>
<input type="hidden" name="basedir" value="%basedir%">
<p>%message%</p>
<table class="fields">
<tr><td>Subdirectories too</td><td><input type="checkbox" name="subdirectories" value="y" %subdirectories%></td></tr>
</table>
<p>
<input type="submit" name="action" value="Yes">
<input type="submit" name="action" value="No">
<input type="submit" name="action" value="Help">
</p>
</form>
</body>
</html>
